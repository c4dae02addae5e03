/*
 * Code-behind for the basic unit-price property panel. It owns a KisotankaPropertyViewModel as
 * DataContext and passes its stack node to the PDF import sub-view, with no rounding sub-view to
 * link. Tab changes go to ChangeLatestSelectedTabIndex, and each menu opening recomputes whether
 * replacing with a special stack and adding to the database are enabled.
 */
using Privizo.Function.Popup.Correction.View;
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.Kisotanka.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Kisotanka.View
{
	/// <summary>
	/// KisotankaPropertyView.xaml の相互作用ロジック
	/// </summary>
	public partial class KisotankaPropertyView : UserControl, IPropertyPanelView
	{
		public Action<int> ChangeLatestSelectedTabIndex { get; set; } = _ => { };


		private KisotankaPropertyViewModel KisotankaPropertyVM { get; set; } = new KisotankaPropertyViewModel();

		public KisotankaPropertyView()
		{
			InitializeComponent();
			this.DataContext = KisotankaPropertyVM;
            PDFImportCommonView.Initialize(KisotankaPropertyVM.StackNodeVM);
        }

		public TabControl PropertyTabControl => PropertyTab;

		private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);
		}
		private void HamburgerMenu_Opened(object sender, EventArgs e)
		{
			var vm = KisotankaPropertyVM.StackNodeVM;
			KisotankaPropertyVM.UpdateEnabledReplaceToSpecialStack();
			KisotankaPropertyVM.RpIsEnabledAddDatabase.Value = vm.IsEnableAddDatabase();
		}

        /// <summary>
        /// Child popups are released before the view model is disposed, and the callback is cleared
        /// so the owner's delegate is no longer held.
        /// </summary>
        public void Dispose()
        {
            CorrectionPopupView?.Dispose();
            ExpenseKindAggregatePopupView?.Dispose();
            StackAreaPopupView?.Dispose();

            ChangeLatestSelectedTabIndex = null;
			this.KisotankaPropertyVM.Dispose();
			this.KisotankaPropertyVM =null;
            this.DataContext = null;
        }
    }
}
