/*
 * Builds the OriginalBugakariPropertyView panel with the same layout and life cycle as
 * BugakariPropertyView. A new view model becomes DataContext, its StackNodeVM feeds the PDF import
 * section, and Dispose frees the pop-ups before the view model. Unlike that panel, opening the
 * menu updates only stock-replacement enablement.
 */
using Privizo.Function.PropertyPanel.Bugakari.ViewModel;
using Privizo.Function.PropertyPanel.Common.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Bugakari.View
{
    /// <summary>
    /// OriginalBugakariPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class OriginalBugakariPropertyView : UserControl, IPropertyPanelView
    {
        /// ビュークラス.ほぶで使われるビューモデルのプロパティ
        OriginalBugakariPropertyViewModel BugakariPropertyVM { get; set; } = new OriginalBugakariPropertyViewModel();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OriginalBugakariPropertyView()
        {
            // Assigns the named controls, so it must precede the Initialize call.
            InitializeComponent();

            // DataContextセット
            DataContext = BugakariPropertyVM;

            PDFImportCommonView.Initialize(BugakariPropertyVM.StackNodeVM);
        }

        public TabControl PropertyTabControl { get { return PropertyTab; } }

        private void HamburgerMenu_Opened(object sender, EventArgs e)
        {
            // 特殊一時ストックへの差し替えの活性化を更新
            BugakariPropertyVM.UpdateEnabledReplaceToSpecialStack();
            // Set to false on every opening, so add-to-table is never enabled in this panel,
            // whatever the stack node holds.
            BugakariPropertyVM.RpIsEnabledAddDatabase.Value = false;
        }

        public void Dispose()
        {
            (CorrectionPopupView as IDisposable)?.Dispose();
            (ExpenseKindAggregatePopupView as IDisposable)?.Dispose();
            (StackAreaPopupView as IDisposable)?.Dispose();

            this.BugakariPropertyVM.Dispose();
            this.BugakariPropertyVM = null;
        }
    }
}
