/*
 * Code-behind for a construction-package detail panel: it creates its own view model as
 * DataContext, enables the name, standard, unit and memo boxes only when the stack node has an
 * estimate-area node, initializes the PDF import control and reports tab changes through a
 * callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Sekopa.View
{
	/// <summary>
	/// SekopaMeisaiView.xaml の相互作用ロジック
	/// </summary>
	public partial class SekopaMeisaiView: UserControl, Common.Interfaces.IPropertyPanelView
	{
		// 施工パッケージ出力のViewModel
		private ViewModel.SekopaMeisaiViewModel SekopaMeisaiVM { get; set; } = new ViewModel.SekopaMeisaiViewModel();


		// 最後に選択していたタブの番号を変えるメソッドのProperty
		public Action<int> ChangeLatestSelectedTabIndex
		{
			get;
			set;
		} = (int _) => { };


		// TabControl外側のnull回避用Property
		public TabControl PropertyTabControl
		{
			get
			{
				return this.PropertyTab;
			}
		}


		public SekopaMeisaiView()
		{
			InitializeComponent();

			DataContext = SekopaMeisaiVM;

			// 積算エリアのノードを持つときだけ入力できる
			KihonMeisyo.NameTextBox.IsEnabled = SekopaMeisaiVM.StackNodeVM.RpHasEstimateAreaNode.Value;
			// RpHasEstimateAreaNode is read once here rather than bound, so a later change to it
			// leaves these boxes as they were set.
			KihonKikaku.StandardNameTextBox.IsEnabled = SekopaMeisaiVM.StackNodeVM.RpHasEstimateAreaNode.Value;
			KihonSubCode.UnitTextBox.IsEnabled = SekopaMeisaiVM.StackNodeVM.RpHasEstimateAreaNode.Value;
			KihonMemo.MemoTextBox.IsEnabled = SekopaMeisaiVM.StackNodeVM.RpHasEstimateAreaNode.Value;

			// PDFインポートコントロール
			PDFImportCommonView.Initialize(SekopaMeisaiVM.StackNodeVM);
		}


		/// <summary>
		/// 最後に選択していたタブを記録させるイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// ChangeLatestSelectedTabIndex becomes null in Dispose; the null-conditional call then
			// does nothing.
			ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);
		}

		/// <summary>
		/// 歯車の編集メニューを展開した時の動作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HamburgerMenu_Opened(object sender, EventArgs e)
		{
			SekopaMeisaiVM.UpdateEnabledReplaceToSpecialStack();
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Dispose()
		{
			CorrectionPopupView?.Dispose();

			ChangeLatestSelectedTabIndex = null;

			// The view model is disposed and released before DataContext is cleared.
			SekopaMeisaiVM.Dispose();
			SekopaMeisaiVM = null;

			this.DataContext = null;
		}
	}
}
