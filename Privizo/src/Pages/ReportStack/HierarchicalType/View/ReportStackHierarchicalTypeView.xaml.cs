/*
 * Builds the view in code by giving it its own view model, then hooks the tree list's first Loaded
 * event so that ScrollAndFocusAction acts on the control once it has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using Privizo.Pages.ReportStack.HierarchicalType.ViewModel;
using Privizo.Pages.Stack.Common.Behaviors;

namespace Privizo.Pages.ReportStack.HierarchicalType.View
{
    /// <summary>
    /// ReportStackHierarchicalTypeView.xaml の相互作用ロジック
    /// </summary>
    public partial class ReportStackHierarchicalTypeView : UserControl
    {
        /// <summary>
        /// Binding and event wiring happen here, so every instance starts with a fresh view model.
        /// </summary>
        public ReportStackHierarchicalTypeView()
        {
            // Must run first, because CtlTreeListView is created from the XAML here and would
            // still be null when the Loaded handler is attached.
            InitializeComponent();

            // ViewModelの設定
            DataContext = new ReportStackHierarchicalTypeViewModel();

            // 初回スクロール用にLoadedイベントを設定
            this.CtlTreeListView.Loaded += CtlTreeListView_Loaded;
        }

        /// <summary>
        /// TreeListView読み込み完了時の処理
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">ルーティングイベント引数</param>
        private void CtlTreeListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loadedイベントの重複実行を防ぐため、最初にイベントを解除
            this.CtlTreeListView.Loaded -= CtlTreeListView_Loaded;

            // TreeListViewのスクロールとフォーカスを実行
            ScrollAndFocusAction.ScrollTreeListView(this.CtlTreeListView);
        }
    }
}
