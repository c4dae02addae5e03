/*
 * WPF user control code-behind; its constructor only loads the interface declared in the paired
 * XAML markup.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceSundryExpense.Views
{
    /// <summary>
    /// LoadBasicUnitPriceSundryExpenseView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadBasicUnitPriceSundryExpenseView : UserControl
    {
        public LoadBasicUnitPriceSundryExpenseView()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
