/*
 * Hosts the icon popup's content. A parent element passes the stack-type item in through
 * StackType, and that value is forwarded to the view model. When the convert command fires, the
 * view closes the Popup it sits in. Unloading the control disposes the view model.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using Privizo.Function.Popup.Icon.Model;
using Privizo.Function.Popup.Icon.ViewModel;

#endregion


namespace Privizo.Function.Popup.Icon.View {
    public partial class IconPopupView : UserControl {
        public static readonly DependencyProperty StackTypeProperty =
            DependencyProperty.Register(
                "StackType",
                typeof(ConvertStackTypeListItemModel),
                typeof(IconPopupView),
                new PropertyMetadata(default(ConvertStackTypeListItemModel), StackTypePropertyChanged));

        public ConvertStackTypeListItemModel StackType {
            get => (ConvertStackTypeListItemModel) this.GetValue(StackTypeProperty);
            set => this.SetValue(StackTypeProperty, value);
        }

        /// <summary>
        /// Copies every new value into RpConvertStackType on the view model that the XAML creates
        /// as DataContext.
        /// </summary>
        private static void StackTypePropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs e) {
            ((dpObj as IconPopupView).DataContext as IconPopupViewModel).RpConvertStackType.Value =
                e.NewValue as ConvertStackTypeListItemModel;
        }


        public IconPopupView() {
            // Must run first, because it creates ViewModelObj from the XAML DataContext, which the
            // subscription below uses.
            InitializeComponent();

            this.ViewModelObj.RcConvertStackTypeCommand.Subscribe(_ => { this.ConvertStackType(); });

            this.Unloaded += (s, e) => { this.Dispose(); };
        }

        /// <summary>
        /// Expects the direct parent to be a Popup; closing it ends the conversion choice.
        /// </summary>
        private void ConvertStackType() {
            (this.Parent as System.Windows.Controls.Primitives.Popup).IsOpen = false;
        }

        public void Dispose() {
            this.ViewModelObj?.Dispose();
        }
    }
}
