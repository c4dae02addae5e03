/*
 * Hosts a construction-package property panel: the view creates its own view model as DataContext,
 * links the embedded rounding-settings view model to it in both directions and initializes the PDF
 * import control with its stack node view model. Tab changes go out through a replaceable
 * callback, and Dispose releases the child views before the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Sekopa.View
{
	/// <summary>
	/// OriginalSekopaPropertyView.xaml の相互作用ロジック
	/// </summary>
	public partial class OriginalSekopaPropertyView: UserControl, Common.Interfaces.IPropertyPanelView
	{
		// 元工法設計書のViewModel
		private ViewModel.OriginalSekopaPropertyViewModel SekopaPropertyVM
		{
			get;
			set;
		} = new ViewModel.OriginalSekopaPropertyViewModel();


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


		public OriginalSekopaPropertyView()
		{
			InitializeComponent();

			// Set after InitializeComponent so the named child controls exist; the rounding view's
			// DataContext read next must be a ConstructionPackageRoundingPropertyViewModel, or an
			// exception is thrown.
			DataContext = SekopaPropertyVM;

			// 丸め処理 ビューモデルにデリゲートを渡したりして初期化
			Function.PropertyPanel.Common.ViewModel.ConstructionPackages.ConstructionPackageRoundingPropertyViewModel vm =
				ConstructionPackageRoundingPropertyView.DataContext as Function.PropertyPanel.Common.ViewModel.ConstructionPackages.ConstructionPackageRoundingPropertyViewModel ?? throw new Exception();

			// 丸め処理の仕訳項目数や丸め単位入力欄でキーダウンしたら、更新するように設定
			vm.UpdateLowerAndUpper = SekopaPropertyVM.UpdateLowerAndUpper;

			// 丸め処理設定コントロールToValueのリストからselectedItemの値を変更し、画面上と連動させる
			SekopaPropertyVM.RoundSettingViewRefreshAction = vm.Refresh;

			// PDFインポートコントロール
			PDFImportCommonView.Initialize(SekopaPropertyVM.StackNodeVM);
		}


		// 最後に選択していたタブを記録させるイベント
		private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The callback defaults to a no-op and is set to null by Dispose, so the
			// null-conditional call skips it afterwards.
			ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);
		}

		/// <summary>
		/// 歯車の編集メニューを展開した時の動作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HamburgerMenu_Opened(object sender, EventArgs e)
		{
			// Refreshes the replace-to-special-stack availability each time the menu opens, then
			// always disables the add-to-database entry.
			SekopaPropertyVM.UpdateEnabledReplaceToSpecialStack();

			// 工事パッケージの情報を登録するボタンをDisableへ変更
			SekopaPropertyVM.RpIsEnabledAddDatabase.Value = false;
		}


		// 破棄
		public void Dispose()
		{
			CorrectionPopupView?.Dispose();

			ExpenseKindAggregatePopupView?.Dispose();

			ConstructionPackageRoundingPropertyView?.Dispose();

			StackAreaPopupView?.Dispose();

			ChangeLatestSelectedTabIndex = null;

			DataContext = null;

			// Child popup views are disposed first and DataContext is cleared before the view
			// model is disposed and released.
			SekopaPropertyVM.Dispose();

			SekopaPropertyVM = null;
		}
	}
}
