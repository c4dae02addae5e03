/*
 * WPF user control whose code-behind just builds the visual tree defined in its XAML.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.GiveCorrectionToYardstick.Views {
	public partial class GiveCorrectionToYardstickView : UserControl {
		public GiveCorrectionToYardstickView() {
			InitializeComponent();
		}
	}
}
