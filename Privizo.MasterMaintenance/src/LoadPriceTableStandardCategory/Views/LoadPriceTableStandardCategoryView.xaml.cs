/*
 * Code-behind for a WPF user control whose content is declared in XAML.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadPriceTableStandardCategory.Views
{
    public partial class LoadPriceTableStandardCategoryView : UserControl
    {
        public LoadPriceTableStandardCategoryView()
        {
            // Builds the control's elements from its XAML markup.
            InitializeComponent();
        }
    }
}
