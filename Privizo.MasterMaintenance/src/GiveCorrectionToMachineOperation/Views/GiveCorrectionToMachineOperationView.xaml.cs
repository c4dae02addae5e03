/*
 * Code-behind for a WPF user control; the constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.GiveCorrectionToMachineOperation.Views {
	public partial class GiveCorrectionToMachineOperationView : UserControl {
		public GiveCorrectionToMachineOperationView() {
			InitializeComponent();
		}
	}
}
