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
            InitializeComponent();
            // The view model asks for the window to close through CloseWindowRequest.
            DataContextChanged += (sender, e) => ViewModel.CloseWindowRequest.Raised += (s, args) => Close();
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
