/*
 * WPF user control whose layout comes entirely from its paired XAML markup.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadYardstickCommonTable.Views {
    public partial class LoadYardstickCommonTableView : UserControl {
        public LoadYardstickCommonTableView() {
            // Builds the XAML-defined elements; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
