/*
 * Shows the properties of one Bugakari item. The constructor binds a new view model as DataContext
 * and hands its StackNodeVM to the PDF import section. Opening the menu recomputes
 * stock-replacement and add-to-table enablement from that node, and Dispose releases the three
 * pop-ups, then the view model.
 */
using Privizo.Function.PropertyPanel.Bugakari.ViewModel;
using Privizo.Function.PropertyPanel.Common.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Bugakari.View
{
    /// <summary>
    /// BugakariPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class BugakariPropertyView : UserControl, IPropertyPanelView
    {
        /// ビュークラス.ほぶで使われるビューモデルのプロパティ
        BugakariPropertyViewModel BugakariPropertyVM { get; set; } = new BugakariPropertyViewModel();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BugakariPropertyView()
        {
            // Must come first: it assigns the named controls used below.
            InitializeComponent();

            // DataContextセット
            DataContext = BugakariPropertyVM;

            PDFImportCommonView.Initialize(BugakariPropertyVM.StackNodeVM);
        }

        public TabControl PropertyTabControl { get { return PropertyTab; } }

        private void HamburgerMenu_Opened(object sender, EventArgs e)
        {
            // 特殊一時ストックへの差し替えの活性化を更新
            var stackNode = BugakariPropertyVM.StackNodeVM;
            BugakariPropertyVM.UpdateEnabledReplaceToSpecialStack();
            // Re-read on every opening, so the button state matches the stack node at that moment.
            BugakariPropertyVM.RpIsEnabledAddDatabase.Value = stackNode.IsEnableAddDatabase();
        }

        public void Dispose()
        {
            (CorrectionPopupView as IDisposable)?.Dispose();
            (ExpenseKindAggregatePopupView as IDisposable)?.Dispose();
            (StackAreaPopupView as IDisposable)?.Dispose();

            this.BugakariPropertyVM.Dispose();
            // The property is null afterwards, so no handler here may run after Dispose.
            this.BugakariPropertyVM = null;
        }
    }
}
