/*
 * Gives the icon popup a convert command and the stack-type item being converted. Executing the
 * command sets RpIsCommandClicked to true, and nothing here resets it. Disposing calls
 * DocumentManager.ClearPopupInstance.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Function.Popup.Icon.Model;

namespace Privizo.Function.Popup.Icon.ViewModel {
    public sealed class IconPopupViewModel : BindableBase, IDisposable {
        public ReactiveCommand RcConvertStackTypeCommand { get; } = new ReactiveCommand();
        public ReactiveProperty<ConvertStackTypeListItemModel> RpConvertStackType { get; }
            = new ReactiveProperty<ConvertStackTypeListItemModel>();
        public ReactiveProperty<bool> RpIsCommandClicked { get; } = new ReactiveProperty<bool>();

        public IconPopupViewModel() {
            // In the designer no subscription is made, so the command does nothing there and only
            // the empty design hook runs.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject())) {
                this.RcConvertStackTypeCommand.Subscribe(_ => { this.ConvertStackType(); });
            } else {
                this.SetDesignDummyData();
            }
        }
        
        private void ConvertStackType() {
            this.RpIsCommandClicked.Value = true;
        }

        public void Dispose() {
            DocumentManager.ClearPopupInstance();
        }
        

        private void SetDesignDummyData() {
        }
    }
}
