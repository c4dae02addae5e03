/*
 * Modal dialog for creating a district: it binds a new view model, takes the main window that
 * Shell registered as its owner, and reports OK through DialogResult.
 */
using System.Windows;
using Privizo.MasterMaintenance.Windows.CreateDistrict.ViewModels;

namespace Privizo.MasterMaintenance.Windows.CreateDistrict.Views
{
    /// <summary>
    /// 地区作成ダイアログ（OKでtrue）
    /// </summary>
    public partial class CreateDistrictView : Window
    {
        public CreateDistrictView()
        {
            InitializeComponent();
            DataContext = new CreateDistrictViewModel();
            // This stays null if Shell has not been constructed yet.
            Owner = App.PrivizoMasterMaintenanceMainWindow;
        }

        private void OnClickOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
