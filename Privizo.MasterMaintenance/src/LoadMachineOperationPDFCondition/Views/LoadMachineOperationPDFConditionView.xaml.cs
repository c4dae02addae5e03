/*
 * WPF user control code-behind that only loads its XAML-defined layout.
 */
namespace Privizo.MasterMaintenance.Pages.LoadMachineOperationPDFCondition.Views
{
    using System.Windows.Controls;

    public partial class LoadMachineOperationPDFConditionView : UserControl
    {
        public LoadMachineOperationPDFConditionView()
        {
            // Without this call the XAML content never appears.
            InitializeComponent();
        }
    }
}
