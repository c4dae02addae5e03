/*
 * Window that forwards a single chosen file path to its view model and returns that call's task,
 * so callers can await the file being added.
 */
using System.Windows;
using Privizo.Function.DataCollect.ViewModels;

namespace Privizo.Function.DataCollect.Views
{
    /// <summary>
    /// FileUploadView.xaml 相互作用ロジック
    /// </summary>
    public partial class FileUploadView : Window
    {
        public FileUploadView ()
        {
            // The view model, set while the XAML loads, asks for the window to close through
            // CloseWindowRequest.
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is FileUploadViewModel viewModel)
                {
                    viewModel.CloseWindowRequest.Raised += (s, args) => Close();
                }
            };
            InitializeComponent();
        }

        /// <summary>
        /// ビューモデル
        /// </summary>
        public FileUploadViewModel ViewModel { get { return ( FileUploadViewModel ) DataContext; } }

        /// <summary>
        /// ファイルをアップロード対象に追加する。
        /// </summary>
        public System.Threading.Tasks.Task AddFiles (string filePath)
        {
            // The ViewModel cast requires DataContext to be set before this call; a null
            // DataContext makes ViewModel null and this line throws.
            return ViewModel.AddFiles(new string[] { filePath });
        }
    }
}
