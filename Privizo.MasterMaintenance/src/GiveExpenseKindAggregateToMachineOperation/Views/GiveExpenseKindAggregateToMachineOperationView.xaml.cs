/*
 * Code-behind for a WPF user control: its constructor only calls InitializeComponent, which builds
 * the control from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.GiveExpenseKindAggregateToMachineOperation.Views
{
    /// <summary>
    /// GiveExpenseKindAggregateToMachineOperationView.xaml の相互作用ロジック
    /// </summary>
    public partial class GiveExpenseKindAggregateToMachineOperationView : UserControl
    {
        public GiveExpenseKindAggregateToMachineOperationView()
        {
            InitializeComponent();
        }
    }
}
