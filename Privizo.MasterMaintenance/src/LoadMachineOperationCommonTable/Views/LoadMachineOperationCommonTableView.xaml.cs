/*
 * Code-behind for a WPF user control whose content is all declared in its paired XAML markup.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadMachineOperationCommonTable.Views {
    /// <summary>
    /// Interaction logic for LoadMachineOperationCommonTableView.xaml
    /// </summary>
    public partial class LoadMachineOperationCommonTableView : UserControl
    {
        public LoadMachineOperationCommonTableView()
        {
            // Builds the elements declared in XAML; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
