/*
 * Code-behind for a XAML view; it holds no logic beyond building the markup-defined elements.
 */
namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceAggregate.Views
{
    /// <summary>
    /// Interaction logic for LoadBasicUnitPriceAggregateView.xaml
    /// </summary>
    public partial class LoadBasicUnitPriceAggregateView
    {
        public LoadBasicUnitPriceAggregateView()
        {
            // Loads the XAML markup, so named elements are only usable after this call.
            InitializeComponent();
        }
    }
}
