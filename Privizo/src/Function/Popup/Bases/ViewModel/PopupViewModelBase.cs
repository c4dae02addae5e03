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
        /// This event passes its handlers on to the base event, which raises the change notifications.
        /// </summary>
        public virtual new event PropertyChangedEventHandler PropertyChanged {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }
    }
}
