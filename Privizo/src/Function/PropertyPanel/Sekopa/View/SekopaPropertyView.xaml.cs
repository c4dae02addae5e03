/*
 * Code-behind for the construction package property panel. It creates its own
 * SekopaPropertyViewModel as DataContext and links that view model with the rounding sub-view's
 * view model in both directions. It also hands the stack node to the PDF import sub-view. Tab
 * changes are reported through ChangeLatestSelectedTabIndex, and opening the menu recomputes which
 * menu commands are enabled.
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
	/// SekopaPropertyView.xaml の相互作用ロジック
	/// </summary>
	public partial class SekopaPropertyView : UserControl, IPropertyPanelView
	{
		public Action<int> ChangeLatestSelectedTabIndex { get; set; } = _ => { };

		private SekopaPropertyViewModel SekopaPropertyVM { get; set; } = new SekopaPropertyViewModel();

		public SekopaPropertyView()
		{
			InitializeComponent();
			this.DataContext = SekopaPropertyVM;

			// InitializeComponent must run first so the rounding sub-view already carries its own
			// view model; if that view model is missing or of another type, construction throws
			// instead of leaving the rounding link unset.
			var vm = this.ConstructionPackageRoundingPropertyView.DataContext as ConstructionPackageRoundingPropertyViewModel
				?? throw new Exception();

			vm.UpdateLowerAndUpper = SekopaPropertyVM.UpdateLowerAndUpper;
			// Lets rounding-setting notifications received by the view model refresh the rounding
			// sub-view.
			SekopaPropertyVM.RoundSettingViewRefreshAction = vm.Refresh;
            PDFImportCommonView.Initialize(SekopaPropertyVM.StackNodeVM);
        }

		public TabControl PropertyTabControl => PropertyTab;

		private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);
		}
		private void HamburgerMenu_Opened(object sender, EventArgs e)
		{
			var vm = SekopaPropertyVM.StackNodeVM;
			// Menu enablement is recomputed each time the menu opens, so it reflects the node's
			// current state rather than the state at construction.
			SekopaPropertyVM.UpdateEnabledReplaceToSpecialStack();
			SekopaPropertyVM.RpIsEnabledAddDatabase.Value = vm.IsEnableAddDatabase();
		}

        public void Dispose()
        {
            CorrectionPopupView?.Dispose();
            ExpenseKindAggregatePopupView?.Dispose();
            ConstructionPackageRoundingPropertyView?.Dispose();
            StackAreaPopupView?.Dispose();

            ChangeLatestSelectedTabIndex = null;
            this.DataContext = null;
            SekopaPropertyVM.Dispose();
            SekopaPropertyVM = null;
        }
    }
}
