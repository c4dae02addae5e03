/*
 * Carries one row event from the row holder: its kind, whether row selection was muted when it was
 * raised, and the row to select next, which is null when none was given.
 */
using System;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class StackEventArgs : EventArgs
    {
        public StackEventType StackEventType { get; }
        public bool IsCancelingRowSelection { get; }
        public BaseStackNodeViewModel NextSelection { get; }

        public StackEventArgs(StackEventType stackEventType, bool isCancelingRowSelection, BaseStackNodeViewModel nextSelection = null)
        {
            StackEventType = stackEventType;
            IsCancelingRowSelection = isCancelingRowSelection;
            NextSelection = nextSelection;
        }
    }
}
