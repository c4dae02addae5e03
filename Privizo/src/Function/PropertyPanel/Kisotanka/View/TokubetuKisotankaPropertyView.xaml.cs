/*
 * Code-behind for the property panel of the special basic unit price item. It creates and binds
 * its own view model, then passes that view model's stack node to the PDF import control. It
 * reports tab changes through a callback. Each time the side menu opens, it refreshes the menu
 * items' enabled state from the current item.
 */
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.Kisotanka.ViewModel;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Privizo.Function.PropertyPanel.Kisotanka.View
{
    /// <summary>
    /// TokubetuKisotankaPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class TokubetuKisotankaPropertyView : UserControl, IPropertyPanelView
    {
        private TokubetuKisotankaPropertyViewModel TokubetuKisotankaPropertyViewModel { get; set; } = new TokubetuKisotankaPropertyViewModel();
        /// <summary>
        /// Starts as a no-op so tab changes before a handler is assigned do nothing; Dispose sets
        /// it to null, hence the ?. call.
        /// </summary>
        public Action<int> ChangeLatestSelectedTabIndex { get; set; } = _ => { };

        public TokubetuKisotankaPropertyView()
        {
            this.InitializeComponent();
            this.DataContext = TokubetuKisotankaPropertyViewModel;

            PDFImportCommonView.Initialize(this.TokubetuKisotankaPropertyViewModel.StackNodeVM);
        }

        public TabControl PropertyTabControl
        {
            get { return PropertyTab; }
        }

        private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ChangeLatestSelectedTabIndex?.Invoke(this.PropertyTab.SelectedIndex);
        }

        private void HamburgerMenu_Opened(object sender, EventArgs e)
        {
            var kisotanka = this.TokubetuKisotankaPropertyViewModel.StackNodeVM;

            // Both enabled states are recomputed on every opening, so the menu reflects the item
            // as it is now rather than when the panel was built.
            this.TokubetuKisotankaPropertyViewModel.UpdateEnableReturnStack();

            // Unlike the original-item panel, which always disables it, this panel asks the stack
            // node whether adding to the database is allowed.
            this.TokubetuKisotankaPropertyViewModel.RpIsEnabledAddDatabase.Value = kisotanka.IsEnableAddDatabase();
        }
        public void Dispose()
        {
            // Popups are released before the view model, and the binding source is cleared last.
            this.CorrectionPopupView?.Dispose();
            this.ExpenseKindAggregatePopupView?.Dispose();
            this.StackAreaPopupView?.Dispose();

            this.ChangeLatestSelectedTabIndex = null;

            this.TokubetuKisotankaPropertyViewModel.Dispose();
            this.TokubetuKisotankaPropertyViewModel = null;

            this.DataContext = null;
        }
    }
}
