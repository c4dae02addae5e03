/*
 * Code-behind for a machinery property panel. It creates its own view model and binds it as the
 * DataContext. It then gives the view model's StackNodeVM to the PDF import section, so both work
 * on the same entry. Opening the menu refreshes whether the entry can become special and whether
 * it can be added to the database. Dispose releases the popups before the view model.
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
    /// KikaiPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class KikaiPropertyView : UserControl,IPropertyPanelView
    {
        /// <summary>
        /// Created by the field initializer, so it already exists when the constructor body runs.
        /// </summary>
        private KikaiPropertyViewModel KikaiPropertyVM{ get; set; } = new KikaiPropertyViewModel();

        public KikaiPropertyView()
        {
            InitializeComponent();
            this.DataContext = this.KikaiPropertyVM;
            // Must come after InitializeComponent, which creates the named PDFImportCommonView
            // element.
            this.PDFImportCommonView.Initialize(this.KikaiPropertyVM.StackNodeVM);
        }

        /// <summary>
        /// タブ制御用インスタンスを外部に提供するプロパティ
        /// </summary>
        public TabControl PropertyTabControl =>this.PropertyTab; 

        /// <summary>
        /// ハンバーガーメニュー展開時に実行されるイベント
        /// 特殊stack化可能かどうか判定するルーチンを実行する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HamburgerMenu_Opened(object sender, EventArgs e)
        {
            var stackNodeVM = this.KikaiPropertyVM.StackNodeVM;
            this.KikaiPropertyVM.UpdateEnabledReplaceToSpecialStack();

            // Evaluated on every opening, so the menu item follows the entry's current state.
            this.KikaiPropertyVM.RpIsEnabledAddDatabase.Value = stackNodeVM.IsEnableAddDatabase();
        }

        #region IDisposable Support
        /// <summary>
        /// オブジェクト破棄
        /// </summary>
        public void Dispose()
        {
            this.CorrectionPopupView?.Dispose();
            this.ExpenseKindAggregatePopupView?.Dispose();
            this.StackAreaPopupView?.Dispose();
            this.KikaiPropertyVM.Dispose();
            this.KikaiPropertyVM = null;
        }
        #endregion
    }
}
