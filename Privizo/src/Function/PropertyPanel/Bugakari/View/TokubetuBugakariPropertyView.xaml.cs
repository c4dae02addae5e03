/*
 * Builds the TokubetuBugakariPropertyView panel. The constructor binds a new
 * TokubetuBugakarPropertyiViewModel as DataContext and passes its StackNodeVM to the PDF import
 * section. On each menu opening it refreshes the return-stock button and sets add-to-table
 * enablement from the stack node, instead of updating special-stack replacement as the other two
 * panels do. Dispose frees the three pop-ups, then the view model.
 */
using Privizo.Function.PropertyPanel.Bugakari.ViewModel;
using Privizo.Function.PropertyPanel.Common.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Bugakari.View
{
    /// <summary>
    /// TokubetuBugakariPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class TokubetuBugakariPropertyView : UserControl, IPropertyPanelView
    {
        /// ビュークラス.ほぶで使われるビューモデルのプロパティ
        TokubetuBugakarPropertyiViewModel TokubetuBugakarPropertyiViewModel { get; set; } = new TokubetuBugakarPropertyiViewModel();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TokubetuBugakariPropertyView()
        {
            // Assigns the named controls, so it must precede the Initialize call below.
            InitializeComponent();

            // DataContextセット
            DataContext = TokubetuBugakarPropertyiViewModel;

            PDFImportCommonView.Initialize(TokubetuBugakarPropertyiViewModel.StackNodeVM);
        }

        /// プロパティページタブコントロールを取得
        public TabControl PropertyTabControl { get { return PropertyTab; } }

        private void HamburgerMenu_Opened(object sender, EventArgs e)
        {
            // The same StackNodeVM given to the PDF import section, queried fresh on each opening.
            var stackNode = TokubetuBugakarPropertyiViewModel.StackNodeVM;

            // 返却ストックボタンの活性/非活性判定
            TokubetuBugakarPropertyiViewModel.UpdateEnableReturnStack();

            // 蔵出隔テーブル追加ボタンの活性/非活性
            TokubetuBugakarPropertyiViewModel.RpIsEnabledAddDatabase.Value = stackNode.IsEnableAddDatabase();
        }

        public void Dispose()
        {
            (CorrectionPopupView as IDisposable)?.Dispose();
            (ExpenseKindAggregatePopupView as IDisposable)?.Dispose();
            (StackAreaPopupView as IDisposable)?.Dispose();

            // After disposal the property is cleared to null, so the menu handler must not run
            // once this has been called.
            this.TokubetuBugakarPropertyiViewModel.Dispose();
            this.TokubetuBugakarPropertyiViewModel = null;
        }
    }
}
