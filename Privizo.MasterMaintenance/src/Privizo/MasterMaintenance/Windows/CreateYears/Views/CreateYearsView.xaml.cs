/*
 * Modal dialog for creating a year entry: it binds a new view model, takes the main window
 * registered by Shell as its owner, and reports OK through DialogResult.
 */
using System.Windows;
using Privizo.MasterMaintenance.Windows.CreateYears.ViewModels;

namespace Privizo.MasterMaintenance.Windows.CreateYears.Views
{
    /// <summary>
    /// 年月作成ダイアログ（OKでtrue）
    /// </summary>
    public partial class CreateYearsView : Window
    {
        public CreateYearsView()
        {
            InitializeComponent();
            DataContext = new CreateYearsViewModel();
            Owner = App.PrivizoMasterMaintenanceMainWindow;
        }

        private void OnClickOK(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
