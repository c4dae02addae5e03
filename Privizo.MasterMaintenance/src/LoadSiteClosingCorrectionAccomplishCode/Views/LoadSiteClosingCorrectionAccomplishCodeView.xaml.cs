/*
 * Code-behind for the accomplish-code page's user control; the constructor only builds the XAML
 * tree, and all behaviour lives in the page's view model.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadSiteClosingCorrectionAccomplishCode.Views
{
    /// <summary>
    /// Interaction logic for LoadSiteClosingCorrectionAccomplishCodeView.xaml
    /// </summary>
    public partial class LoadSiteClosingCorrectionAccomplishCodeView : UserControl
    {
        public LoadSiteClosingCorrectionAccomplishCodeView()
        {
            InitializeComponent();
        }
    }
}
