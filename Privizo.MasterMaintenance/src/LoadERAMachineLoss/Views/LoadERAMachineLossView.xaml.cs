/*
 * WPF user control code-behind whose constructor only loads the markup-defined layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadERAMachineLoss.Views
{
    /// <summary>
    /// Interaction logic for LoadERAMachineLossView.xaml
    /// </summary>
    public partial class LoadERAMachineLossView : UserControl
    {
        public LoadERAMachineLossView()
        {
            // Without this call the XAML-declared controls are never created.
            InitializeComponent();
        }
    }
}
