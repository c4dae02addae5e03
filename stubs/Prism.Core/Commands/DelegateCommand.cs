// Stand-in for Prism's Prism.Commands.DelegateCommand and DelegateCommand<T> (Prism is not served
// here): ICommands that run a delegate and ask another whether they can run.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly Action<object> executeMethod;
        private readonly Func<object, bool> canExecuteMethod;

        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            // Raised directly on the calling thread here; Prism posts it through the
            // SynchronizationContext captured when the command is built.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter) => canExecuteMethod(parameter);

        void ICommand.Execute(object parameter) => executeMethod(parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), o => canExecuteMethod())
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException(executeMethod == null ? nameof(executeMethod) : nameof(canExecuteMethod));
            }
        }

        public void Execute() => ((ICommand)this).Execute(null);

        public bool CanExecute() => ((ICommand)this).CanExecute(null);
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        /// <summary>
        /// Accepts any T here; Prism throws InvalidCastException when T is a non-nullable value
        /// type.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod)
            : base(o => executeMethod((T)o), o => true)
        {
            if (executeMethod == null)
            {
                throw new ArgumentNullException(nameof(executeMethod));
            }
        }

        public void Execute(T parameter) => ((ICommand)this).Execute(parameter);

        public bool CanExecute(T parameter) => ((ICommand)this).CanExecute(parameter);
    }
}
