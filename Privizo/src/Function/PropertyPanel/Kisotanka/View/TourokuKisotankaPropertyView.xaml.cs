/*
 * Code-behind for the registered basic unit price panel. It creates its own view model, binds it
 * and passes its stack node to the PDF import control. It forwards tab changes through a callback.
 * When the side menu opens, it enables adding to the database according to the stack node.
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
    /// TourokuKisotankaPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class TourokuKisotankaPropertyView : UserControl, IPropertyPanelView
    {
        private TourokuKisotankaPropertyViewModel TourokuKisotankaPropertyViewModel { get; set; } = new TourokuKisotankaPropertyViewModel();
        /// <summary>
        /// Starts as a no-op so a tab change before a handler is assigned does nothing; Dispose
        /// nulls it, hence the ?. call.
        /// </summary>
        public Action<int> ChangeLatestSelectedTabIndex { get; set; } = _ => { };

        public TourokuKisotankaPropertyView()
        {
            this.InitializeComponent();
            this.DataContext = TourokuKisotankaPropertyViewModel;

            PDFImportCommonView.Initialize(this.TourokuKisotankaPropertyViewModel.StackNodeVM);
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
            var kisotanka = this.TourokuKisotankaPropertyViewModel.StackNodeVM;

            // Only the add-to-database item is refreshed here, and it is recomputed from the stack
            // node on every opening so it matches the item's current state.
            this.TourokuKisotankaPropertyViewModel.RpIsEnabledAddDatabase.Value = kisotanka.IsEnableAddDatabase();
        }
        public void Dispose()
        {
            // Child popup views are disposed first, then the callback is dropped, the view model
            // is disposed and nulled, and the binding source is cleared.
            this.CorrectionPopupView?.Dispose();
            this.ExpenseKindAggregatePopupView?.Dispose();
            this.StackAreaPopupView?.Dispose();

            this.ChangeLatestSelectedTabIndex = null;

            this.TourokuKisotankaPropertyViewModel.Dispose();
            this.TourokuKisotankaPropertyViewModel = null;

            this.DataContext = null;
        }
    }
}
