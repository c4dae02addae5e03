/*
 * The edition picker of the old-data download: the cascade of OldDataDownloadSelectionViewModel.
 */
using System.Windows.Controls;

namespace Privizo.Function.OldDataDownload.View
{
    public partial class OldDataDownloadSelectionView : UserControl
    {
        public OldDataDownloadSelectionView()
        {
            InitializeComponent();
        }
    }
}
