/*
 * Code-behind for a WPF user control whose content is declared in XAML.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadPriceTableOrdererCategory.Views
{
    public partial class LoadPriceTableOrdererCategoryView : UserControl
    {
        public LoadPriceTableOrdererCategoryView()
        {
            // Builds the control's elements from its XAML markup.
            InitializeComponent();
        }
    }
}
