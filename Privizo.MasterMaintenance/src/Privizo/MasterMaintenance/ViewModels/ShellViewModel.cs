/*
 * Supplies the shell window's title and, when created, navigates the main region to the login view
 * so that it is the first page shown.
 */
using MySql.Data.MySqlClient;
using Prism.Commands;
using Prism.Regions;
using Privizo.MasterMaintenance.Configurations;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace Privizo.MasterMaintenance.ViewModels
{
    class ShellViewModel
    {
        public string Title
        {
            get
            {
                // Recomputed on every read: the title joins the running assembly's file version
                // and the server host parsed from the MariaDB connection string, with a full-width
                // space between them.
                var ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

                return
                    $"Privizo - MasterMaintenance {ver}"
                    + "　"
                    // 接続文字列から接続先情報を取得して表示
                    + $"接続先：{new MySqlConnectionStringBuilder(MariaDBConfiguration.GetInstance().ConnectionString).Server}"
                    ;
            }
        }

        public ShellViewModel(IRegionManager regionManager)
        {
            // 最初のページ
            regionManager.RequestNavigate("MainRegion", "LoginView");
        }
    }
}
