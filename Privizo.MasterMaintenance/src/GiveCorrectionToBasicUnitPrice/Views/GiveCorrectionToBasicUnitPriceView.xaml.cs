/*
 * WPF user control code-behind whose constructor only loads its XAML layout.
 */
namespace Privizo.MasterMaintenance.Pages.GiveCorrectionToBasicUnitPrice.Views
{
    using System.Windows.Controls;

    public partial class GiveCorrectionToBasicUnitPriceView : UserControl
    {
        public GiveCorrectionToBasicUnitPriceView()
        {
            // Must run before any named XAML element is used.
            this.InitializeComponent();
        }
    }
}
