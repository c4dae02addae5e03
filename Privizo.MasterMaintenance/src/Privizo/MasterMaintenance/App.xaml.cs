/*
 * Application startup: after the base OnStartup runs, it creates and runs a Bootstrapper, which
 * sets up the Unity container and shows the Shell window.
 */
using System.Windows;

namespace Privizo.MasterMaintenance
{
    /// <summary>
    /// マスターメンテナンスツールのアプリケーション
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// メインウィンドウ（メッセージボックスの親）
        /// </summary>
        public static Window PrivizoMasterMaintenanceMainWindow { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            new Bootstrapper().Run();
        }
    }
}
