/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent to build its
 * content from the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.GiveExpenseKindAggregateToDetail.Views
{
    /// <summary>
    /// GiveExpenseKindAggregateToDetailView.xaml の相互作用ロジック
    /// </summary>
    public partial class GiveExpenseKindAggregateToDetailView : UserControl
    {
        public GiveExpenseKindAggregateToDetailView()
        {
            InitializeComponent();
        }
    }
}
