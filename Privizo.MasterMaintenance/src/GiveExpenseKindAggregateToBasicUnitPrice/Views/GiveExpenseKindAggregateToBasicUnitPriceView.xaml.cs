/*
 * WPF user control whose code-behind only loads its XAML-defined layout and holds no logic of its
 * own.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.GiveExpenseKindAggregateToBasicUnitPrice.Views
{
    /// <summary>
    /// Interaction logic for GiveExpenseKindAggregateToBasicUnitPriceView.xaml
    /// </summary>
    public partial class GiveExpenseKindAggregateToBasicUnitPriceView : UserControl
    {
        public GiveExpenseKindAggregateToBasicUnitPriceView()
        {
            // Builds the elements declared in the XAML; skipping it leaves the view empty.
            InitializeComponent();
        }
    }
}
