/*
 * Abstract base for popup view models, where each subclass returns the data stack its popup works
 * on.
 */
using System.ComponentModel;

using Prism.Mvvm;

using Privizo.Core.Entities.Stack;

namespace Privizo.Function.Popup.Bases.ViewModel {
    public abstract class PopupViewModelBase : BindableBase {

        public abstract BaseStackEntity GetTargetStack();

        /// <summary>
        /// This event starts with an empty handler, so invoking it never meets a null delegate.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged = (_, __) => { };
    }
}
