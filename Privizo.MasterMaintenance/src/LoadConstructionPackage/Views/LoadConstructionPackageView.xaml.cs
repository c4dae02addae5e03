/*
 * Code-behind for the construction-package loading view; its constructor only builds the visual
 * tree that the XAML defines.
 */
namespace Privizo.MasterMaintenance.Pages.LoadConstructionPackage.Views
{
    /// <summary>
    /// LoadConstructionPackageView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadConstructionPackageView
    {
        public LoadConstructionPackageView()
        {
            this.InitializeComponent();
        }
    }
}
