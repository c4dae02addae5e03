/*
 * The progress page of the old-data download, over OldDataDownloadProgressBarViewModel.
 */
using System.Windows.Controls;

namespace Privizo.Function.OldDataDownload.View
{
    public partial class OldDataDownloadProgressBarView : UserControl
    {
        public OldDataDownloadProgressBarView()
        {
            InitializeComponent();
        }
    }
}
