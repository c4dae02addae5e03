/*
 * Code-behind for the correction-loading view; its constructor only builds the visual tree that
 * the XAML defines.
 */
namespace Privizo.MasterMaintenance.Pages.LoadCorrection.Views
{
    /// <summary>
    /// LoadCorrectionView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadCorrectionView
    {
        public LoadCorrectionView()
        {
            this.InitializeComponent();
        }
    }
}
