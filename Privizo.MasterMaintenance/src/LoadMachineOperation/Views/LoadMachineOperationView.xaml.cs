/*
 * WPF user control code-behind that adds no logic beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadMachineOperation.Views
{
    /// <summary>
    /// LoadMachineOperationView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadMachineOperationView : UserControl
    {
        public LoadMachineOperationView()
        {
            // Builds the element tree declared in XAML; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
