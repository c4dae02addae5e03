/*
 * Asks listeners to drop undo references or to refresh through one lazily created shared instance.
 * Each method synchronously invokes its event's subscribers and does nothing when there are none.
 */
using System;

using Privizo.Types;

namespace Privizo.Model.Notifiers.Singletons
{
	public sealed class UndoRedoNotifierSingleton
    {
        //singleton
        static readonly Lazy<UndoRedoNotifierSingleton> _instance = new Lazy<UndoRedoNotifierSingleton>(() => new UndoRedoNotifierSingleton());
        public static UndoRedoNotifierSingleton Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        UndoRedoNotifierSingleton()
        {
        }

        public event EventHandler RemoveReferenceRaised;
        public event EventHandler<AddUndoStackEventArgs> RefreshRaised;

        public void RemoveReference()
        {
            // Handlers receive null as the event arguments, unlike the refresh event, so they must
            // not read them.
            this.RemoveReferenceRaised?.Invoke(this, null);
        }

        public void Refresh(AddUndoStackReasonType reason)
        {
            this.RefreshRaised?.Invoke(this, new AddUndoStackEventArgs(reason));
        }
    }
}
