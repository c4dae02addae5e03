/*
 * Lists import errors, one row per error with a line number and a wrapped message, in a read-only
 * grid bound to the inherited data context. The message column is stretched so that the two
 * columns fill the grid's width.
 */
using System.Windows;

namespace Privizo.Function.Common.View
{
    /// <summary>
    /// FileImportErrorList.xaml の相互作用ロジック
    /// </summary>
    public partial class FileImportErrorList
    {
        public FileImportErrorList()
        {
            InitializeComponent();
        }

        private void ThemedDataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This runs on every resize: for example, a grid 600 wide with a 40-wide line column
            // gives a message column 560 wide.
            var grid = sender as FrameworkElement;

            // メッセージ列の幅をアプリケーション横幅-行列の幅に設定して横幅を埋める
            erroeMessageColomn.Width = grid.ActualWidth - lineNumColomn.ActualWidth;
        }
    }
}
