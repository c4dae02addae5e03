/*
 * Main window whose constructor loads its XAML, then registers itself as the application's main
 * window and as the owner that dialogs use.
 */
using System.Windows;

namespace Privizo.MasterMaintenance.Views
{
    /// <summary>
    /// シェル（メインウィンドウ）
    /// </summary>
    public partial class Shell : Window
    {
        public Shell()
        {
            InitializeComponent();

            // メッセージボックスの親
            App.PrivizoMasterMaintenanceMainWindow = this;
            Application.Current.MainWindow = this;
        }
    }
}
