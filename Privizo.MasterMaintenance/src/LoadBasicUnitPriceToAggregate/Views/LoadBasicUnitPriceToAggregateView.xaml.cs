/*
 * WPF code-behind for a UserControl; this part only builds the control from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceToAggregate.Views {
    /// <summary>
    /// LoadBasicUnitPriceToAggregateView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadBasicUnitPriceToAggregateView : UserControl {
        public LoadBasicUnitPriceToAggregateView() {
            // Generated from the XAML, this must run before any named elements of the control are
            // accessed.
            InitializeComponent();
        }
    }
}
