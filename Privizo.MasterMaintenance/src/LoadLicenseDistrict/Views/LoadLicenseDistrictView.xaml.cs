/*
 * Code-behind for the permit-district import view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadLicenseDistrict.Views {
    public partial class LoadLicenseDistrictView : UserControl {
        public LoadLicenseDistrictView() {
            InitializeComponent();
        }
    }
}
