/*
 * Code-behind for the special construction set detail panel. It binds a new
 * TokubetuSekopaMeisaiViewModel and reports tab changes through ChangeLatestSelectedTabIndex. The
 * basic name, standard name, unit and memo text boxes are enabled once at construction from the
 * current RpHasEstimateAreaNode value, so later changes of that value do not re-enable or disable
 * them.
 */
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.Sekopa.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Sekopa.View
{
	/// <summary>
	/// TokubetuSekopaMeisaiView.xaml の相互作用ロジック
	/// </summary>
	public partial class TokubetuSekopaMeisaiView : UserControl, IPropertyPanelView
	{
		public Action<int> ChangeLatestSelectedTabIndex { get; set; } = _ => { };

		private TokubetuSekopaMeisaiViewModel TokubetuSekopaMeisaiViewModel { get; set; } = new TokubetuSekopaMeisaiViewModel();

		public TokubetuSekopaMeisaiView()
		{
			InitializeComponent();
			this.DataContext = TokubetuSekopaMeisaiViewModel;

			// 単価積算見積選択時の特殊施工セットは基本情報押下時は編集不可
			this.KihonMeisyo.NameTextBox.IsEnabled = TokubetuSekopaMeisaiViewModel.StackNodeVM.RpHasEstimateAreaNode.Value;
			this.KihonKikaku.StandardNameTextBox.IsEnabled = TokubetuSekopaMeisaiViewModel.StackNodeVM.RpHasEstimateAreaNode.Value;
			this.KihonSubCode.UnitTextBox.IsEnabled = TokubetuSekopaMeisaiViewModel.StackNodeVM.RpHasEstimateAreaNode.Value;
			this.KihonMemo.MemoTextBox.IsEnabled = TokubetuSekopaMeisaiViewModel.StackNodeVM.RpHasEstimateAreaNode.Value;
		}

		public TabControl PropertyTabControl => PropertyTab;

		/// <summary>
		/// Passes the newly selected tab index to the owner; the default callback does nothing and
		/// Dispose sets it to null, which is why the call is null-conditional.
		/// </summary>
		private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);
		}

		public void Dispose()
		{
			CorrectionPopupView?.Dispose();

			this.ChangeLatestSelectedTabIndex = null;
			this.TokubetuSekopaMeisaiViewModel.Dispose();
			this.TokubetuSekopaMeisaiViewModel = null;
			this.DataContext = null;
        }
    }
}
