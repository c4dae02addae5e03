/*
 * WPF code-behind for a user control that adds no logic beyond loading its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKindAggregate.Views
{
    /// <summary>
    /// LoadExpenseKindAggregateView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadExpenseKindAggregateView : UserControl
    {
        public LoadExpenseKindAggregateView()
        {
            // Builds the XAML content; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
