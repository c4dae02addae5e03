/*
 * Carries the main window's "set classification to summary" command to the view that holds the
 * selected stack; that view subscribes to Executed.
 */
using System;

namespace Privizo.Model.Notifiers.Singletons
{
    public sealed class SetClassificationToSummaryCommandSingleton
    {
        static readonly Lazy<SetClassificationToSummaryCommandSingleton> _instance = new Lazy<SetClassificationToSummaryCommandSingleton>(() => new SetClassificationToSummaryCommandSingleton());
        public static SetClassificationToSummaryCommandSingleton Instance => _instance.Value;

        SetClassificationToSummaryCommandSingleton()
        {
        }

        public event EventHandler<object> Executed;

        public void Execute(object parameter)
        {
            Executed?.Invoke(this, parameter);
        }
    }
}
