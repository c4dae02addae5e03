/*
 * Code-behind for the special machinery entry panel. It builds its view model, binds it as the
 * DataContext and gives the PDF import section the same StackNodeVM. The other machinery panels
 * check whether an entry can become special. Opening this menu instead checks whether the entry
 * can return to a normal entry, and whether it can be added to the database.
 */
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.Kikai.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privizo.Function.PropertyPanel.Kikai.View
{
    /// <summary>
    /// TokubetuKikaiPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class TokubetuKikaiPropertyView : UserControl, IPropertyPanelView
    {
        private TokubetuKikaiPropertyViewModel TokubetuKikaiPropertyViewModel { get; set; } = new TokubetuKikaiPropertyViewModel();

        public TokubetuKikaiPropertyView()
        {
            InitializeComponent();
            this.DataContext = this.TokubetuKikaiPropertyViewModel;
            // Runs after InitializeComponent because PDFImportCommonView is created when the XAML
            // loads.
            this.PDFImportCommonView.Initialize(this.TokubetuKikaiPropertyViewModel.StackNodeVM);
        }

        /// <summary>
        /// タブ制御用インスタンスを外部に提供するプロパティ
        /// </summary>
        public TabControl PropertyTabControl => this.PropertyTab;

        /// <summary>
        /// ハンバーガーメニュー展開時に実行されるイベント
        /// 通常stackに戻せるかどうか判定するルーチンを実行する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HamburgerMenu_Opened(object sender, EventArgs e)
        {
            var stackNodeVM = this.TokubetuKikaiPropertyViewModel.StackNodeVM;
            // Both checks run on every opening rather than once at construction, so they follow
            // changes made while the panel is shown.
            this.TokubetuKikaiPropertyViewModel.UpdateEnableReturnStack();

            this.TokubetuKikaiPropertyViewModel.RpIsEnabledAddDatabase.Value = stackNodeVM.IsEnableAddDatabase();
        }

        #region IDisposable Support
        /// <summary>
        /// オブジェクト破棄
        /// </summary>
        public void Dispose()
        {
            // The popups are disposed first, then the view model; the null-conditional calls skip
            // any popup field that is null.
            this.CorrectionPopupView?.Dispose();
            this.ExpenseKindAggregatePopupView?.Dispose();
            this.StackAreaPopupView?.Dispose();
            this.TokubetuKikaiPropertyViewModel.Dispose();
            this.TokubetuKikaiPropertyViewModel = null;
        }
        #endregion
    }
}
