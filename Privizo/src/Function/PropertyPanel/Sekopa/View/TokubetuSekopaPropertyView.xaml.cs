/*
 * Code-behind for the special construction set property panel. It is built like the construction
 * package panel: it owns a TokubetuSekopaPropertyViewModel as DataContext, links it with the
 * rounding sub-view's view model both ways, and passes its stack node to the PDF import sub-view.
 * Its menu handler refreshes the enabled state of the return-to-stack command instead of the
 * replace command.
 */
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackages;
using Privizo.Function.PropertyPanel.Sekopa.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Sekopa.View
{
	/// <summary>
	/// TokubetuSekopaPropertyView.xaml の相互作用ロジック
	/// </summary>
	public partial class TokubetuSekopaPropertyView : UserControl, IPropertyPanelView
	{
		public Action<int> ChangeLatestSelectedTabIndex { get; set; } = _ => { };

		private TokubetuSekopaPropertyViewModel TokubetuSekopaPropertyVM { get; set; } = new TokubetuSekopaPropertyViewModel();

		public TokubetuSekopaPropertyView()
		{
			InitializeComponent();
			this.DataContext = TokubetuSekopaPropertyVM;

			// The rounding sub-view's view model must exist after InitializeComponent; a missing
			// or different view model throws rather than leaving the rounding callbacks
			// unconnected.
			var vm = this.ConstructionPackageRoundingPropertyView.DataContext as ConstructionPackageRoundingPropertyViewModel
				?? throw new Exception();

			// The rounding sub-view calls back into this view model to update lower and upper
			// values, while this view model calls the sub-view's Refresh when a rounding
			// notification arrives.
			vm.UpdateLowerAndUpper = TokubetuSekopaPropertyVM.UpdateLowerAndUpper;
			TokubetuSekopaPropertyVM.RoundSettingViewRefreshAction = vm.Refresh;
            PDFImportCommonView.Initialize(TokubetuSekopaPropertyVM.StackNodeVM);
        }

		public TabControl PropertyTabControl => PropertyTab;

		private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);
		}

		private void HamburgerMenu_Opened(object sender, EventArgs e)
		{
			var vm = TokubetuSekopaPropertyVM.StackNodeVM;
			TokubetuSekopaPropertyVM.UpdateEnableReturnStack();
			TokubetuSekopaPropertyVM.RpIsEnabledAddDatabase.Value = vm.IsEnableAddDatabase();
		}

        /// <summary>
        /// Child popups and sub-views are released before the view model, and the callback and
        /// DataContext are cleared so bindings stop reaching the disposed view model.
        /// </summary>
        public void Dispose()
        {
            CorrectionPopupView?.Dispose();
            ExpenseKindAggregatePopupView?.Dispose();
            ConstructionPackageRoundingPropertyView?.Dispose();
            StackAreaPopupView?.Dispose();

            ChangeLatestSelectedTabIndex = null;
            this.DataContext = null;
            TokubetuSekopaPropertyVM.Dispose();
            TokubetuSekopaPropertyVM = null;
        }
    }
}
