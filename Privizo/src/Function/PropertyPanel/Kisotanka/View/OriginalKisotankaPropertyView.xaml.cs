/*
 * Code-behind for one kind of basic unit price property panel. It creates its own view model and
 * makes it the binding source, then passes that view model's stack node to the PDF import control.
 * It reports tab changes through a callback and sets the side menu's items each time the menu
 * opens.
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
    /// OriginalKisotankaPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class OriginalKisotankaPropertyView : UserControl, IPropertyPanelView
    {
        /// <summary>
        /// Created together with the view, so each panel owns exactly one view model; Dispose
        /// releases it and sets it to null.
        /// </summary>
        private OriginalKisotankaPropertyViewModel OriginalKisotankaPropertyVM { get; set; } = new OriginalKisotankaPropertyViewModel();
        /// <summary>
        /// Starts as a no-op, so tab changes before a host assigns a handler do nothing; Dispose
        /// sets it to null, hence the ?. call.
        /// </summary>
        public Action<int> ChangeLatestSelectedTabIndex { get; set; } = _ => { };

        public OriginalKisotankaPropertyView()
        {
            this.InitializeComponent();
            this.DataContext = OriginalKisotankaPropertyVM;

            // Runs after DataContext is set; StackNodeVM has already been filled in by the view
            // model constructor.
            PDFImportCommonView.Initialize(this.OriginalKisotankaPropertyVM.StackNodeVM);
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
            this.OriginalKisotankaPropertyVM.UpdateEnabledReplaceToSpecialStack();

            // In this panel, adding to the database is always turned off when the menu opens,
            // whatever the item's state.
            this.OriginalKisotankaPropertyVM.RpIsEnabledAddDatabase.Value = false;
        }
        public void Dispose()
        {
            // Child popup views are released first, then the callback and view model, and the
            // binding source is cleared last.
            this.CorrectionPopupView?.Dispose();
            this.ExpenseKindAggregatePopupView?.Dispose();
            this.StackAreaPopupView?.Dispose();

            this.ChangeLatestSelectedTabIndex = null;

            this.OriginalKisotankaPropertyVM.Dispose();
            this.OriginalKisotankaPropertyVM = null;

            this.DataContext = null;
        }
    }
}
