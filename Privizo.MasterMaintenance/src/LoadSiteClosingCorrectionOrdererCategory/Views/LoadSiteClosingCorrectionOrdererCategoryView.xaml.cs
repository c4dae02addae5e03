/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout, so its look
 * and any bindings come entirely from the markup.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadSiteClosingCorrectionOrdererCategory.Views
{
    /// <summary>
    /// Interaction logic for LoadSiteClosingCorrectionOrdererCategoryView.xaml
    /// </summary>
    public partial class LoadSiteClosingCorrectionOrdererCategoryView : UserControl
    {
        public LoadSiteClosingCorrectionOrdererCategoryView()
        {
            InitializeComponent();
        }
    }
}
