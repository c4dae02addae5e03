/*
 * Code-behind for a WPF user control: its constructor only calls InitializeComponent, which
 * creates the control's content from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.GiveExpenseKindAggregateToConstructionPackage.Views
{
    /// <summary>
    /// GiveExpenseKindAggregateToConstructionPackageView.xaml の相互作用ロジック
    /// </summary>
    public partial class GiveExpenseKindAggregateToConstructionPackageView : UserControl
    {
        public GiveExpenseKindAggregateToConstructionPackageView()
        {
            InitializeComponent();
        }
    }
}
