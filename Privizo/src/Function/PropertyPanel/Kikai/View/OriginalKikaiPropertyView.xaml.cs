/*
 * Code-behind for a machinery property panel that is set up and torn down like the other machinery
 * panels but never offers adding to the database. Its view model is bound as the DataContext. Its
 * StackNodeVM is passed to the PDF import section once the XAML elements exist.
 */
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.Kikai.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privizo.Function.PropertyPanel.Kikai.View
{
    /// <summary>
    /// OriginalKikaiPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class OriginalKikaiPropertyView : UserControl, IPropertyPanelView
    {
        private OriginalKikaiPropertyViewModel KikaiPropertyVM { get; set; } = new OriginalKikaiPropertyViewModel();

        public OriginalKikaiPropertyView()
        {
            InitializeComponent();
            this.DataContext = this.KikaiPropertyVM;
            this.PDFImportCommonView.Initialize(this.KikaiPropertyVM.StackNodeVM);
        }

        /// <summary>
        /// タブ制御用インスタンスを外部に提供するプロパティ
        /// </summary>
        public TabControl PropertyTabControl => this.PropertyTab;

        /// <summary>
        /// ハンバーガーメニュー展開時に実行されるイベント
        /// 特殊stack化可能かどうか判定するルーチンを実行する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HamburgerMenu_Opened(object sender, EventArgs e)
        {
            // Recomputes special-entry enablement each time the menu opens, so it reflects the
            // entry's current state.
            this.KikaiPropertyVM.UpdateEnabledReplaceToSpecialStack();
            // No database check is made here: the add-to-database item is disabled on every
            // opening.
            this.KikaiPropertyVM.RpIsEnabledAddDatabase.Value = false;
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
            // The reference is cleared after disposal, so the panel must not be used again once
            // Dispose has run.
            this.KikaiPropertyVM = null;
        }
        #endregion
    }
}
