/*
 * Code-behind for a XAML view whose constructor only loads its markup.
 */
namespace Privizo.MasterMaintenance.Pages.GiveExpenseKindAggregateToYardstick.Views
{
    public partial class GiveExpenseKindAggregateToYardstickView
    {
        public GiveExpenseKindAggregateToYardstickView()
        {
            // Builds the elements declared in the matching XAML.
            this.InitializeComponent();
        }
    }
}
