/*
 * Code-behind for the correction-code loading view; its constructor only builds the visual tree
 * that the XAML defines.
 */
namespace Privizo.MasterMaintenance.Pages.LoadCorrectionCode.Views
{
    /// <summary>
    /// LoadCorrectionCodeView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadCorrectionCodeView
    {
        public LoadCorrectionCodeView()
        {
            this.InitializeComponent();
        }
    }
}
