/*
 * Backs the version maintenance page. It reads data and notification version numbers from the
 * staging, production and development databases and raises the staging versions by one. It also
 * switches production in and out of maintenance mode through ELBClient and copies the staging RDS
 * database over production or development. A copy runs through RDSClient as a fixed sequence,
 * publishing each step in CopyMessage, and a non-null CopyMessage blocks leaving the page. The
 * production copy needs "yes" typed into CopyConfirm and runs only while IsMaintenanceMode is
 * true, and GetVersions refreshes all six version properties after each change.
 */
using Amazon.RDS.Model;
using MySql.Data.MySqlClient;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.UpdateVersion.ViewModels.ControlEntities;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Privizo.MasterMaintenance.Pages.UpdateVersion.ViewModels
{
    class UpdateVersionViewModel : BaseViewModel
    {
        /// <summary>
        /// One RDS client and one ELB client are reused for every command on this page.
        /// </summary>
        readonly RDSClient rdsClient = new RDSClient();
        readonly ELBClient elbClient = new ELBClient();

        public bool IsDebugMode { get; }

        /// <summary>
        /// The handlers compare environments by reference, so these exact instances must be the
        /// ones passed in.
        /// </summary>
        RdsIdentifier Production { get; } = new RdsIdentifier("Production", "プロダクション");
        RdsIdentifier Staging { get; } = new RdsIdentifier("Staging", "ステージング");
        RdsIdentifier Development { get; } = new RdsIdentifier("Development", "デベロップメント");

        #region Reactive Commands
        public ReactiveCommand ReturnCommand { get; } = new ReactiveCommand();
        public ReactiveCommand UpdateDataVersionCommand { get; } = new ReactiveCommand();
        public ReactiveCommand UpdateNotificationVersionCommand { get; } = new ReactiveCommand();
        public AsyncReactiveCommand EnterProductionDatabaseMaintenanceModeCommand { get; } = new AsyncReactiveCommand();
        public AsyncReactiveCommand ExitProductionDatabaseMaintenanceModeCommand { get; } = new AsyncReactiveCommand();
        public AsyncReactiveCommand CopyDevelopmentDatabaseCommand { get; } = new AsyncReactiveCommand();
        public AsyncReactiveCommand CopyProductionDatabaseCommand { get; }
        #endregion

        #region Reactive Properties
        public ReactivePropertySlim<long> StagingDataVersion { get; } = new ReactivePropertySlim<long>(0);
        public ReactivePropertySlim<long> StagingNotificationVersion { get; } = new ReactivePropertySlim<long>(0);

        public ReactivePropertySlim<long> ProductionDataVersion { get; } = new ReactivePropertySlim<long>(0);
        public ReactivePropertySlim<long> ProductionNotificationVersion { get; } = new ReactivePropertySlim<long>(0);

        public ReactivePropertySlim<long> DevelopmentDataVersion { get; } = new ReactivePropertySlim<long>(0);
        public ReactivePropertySlim<long> DevelopmentNotificationVersion { get; } = new ReactivePropertySlim<long>(0);

        public ReactivePropertySlim<string> CopyConfirm { get; } = new ReactivePropertySlim<string>();

        public ReactivePropertySlim<string> CopyMessage { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<bool> IsMaintenanceMode { get; } = new ReactivePropertySlim<bool>();
        #endregion

        /// <summary>
        /// Parsed once from the application's MariaDB connection string; GetVersions reads the
        /// staging versions from this host rather than from Staging.Server.
        /// </summary>
        static readonly string appConfigDbServer = new MySqlConnectionStringBuilder(Configurations.MariaDBConfiguration.GetInstance().ConnectionString).Server;

        public UpdateVersionViewModel(IRegionManager regionManager) : base(regionManager)
        {
            // True whenever the configured host differs from the staging server, compared
            // case-insensitively, so "NECO-STAGING.db.example" still counts as staging.
            IsDebugMode = !appConfigDbServer.Equals(Staging.Server, StringComparison.OrdinalIgnoreCase);

            ReturnCommand.Subscribe(Return);
            UpdateDataVersionCommand.Subscribe(UpdateDataVersion);
            UpdateNotificationVersionCommand.Subscribe(UpdateNotificationVersion);
            EnterProductionDatabaseMaintenanceModeCommand.Subscribe(() => EnterProductionDatabaseMaintenanceMode(Production));

            // Enabled only while the trimmed text equals "yes" exactly: " yes " enables it, "Yes"
            // does not.
            CopyProductionDatabaseCommand = CopyConfirm.Select(x => x?.Trim() == "yes").ToAsyncReactiveCommand();
            CopyProductionDatabaseCommand.Subscribe(() => CopyDatabase(Production));

            ExitProductionDatabaseMaintenanceModeCommand.Subscribe(() => ExitProductionDatabaseMaintenanceMode(Production));
            // The development copy has no typed confirmation, only the yes/no dialog inside
            // CopyDatabase.
            CopyDevelopmentDatabaseCommand.Subscribe(() => CopyDatabase(Development));

            // バージョンを取得
            GetVersions();
        }

        void Return()
        {
            // CopyMessage is non-null from the first RDS step of CopyDatabase until its end, so
            // this keeps the page open during a copy.
            if (CopyMessage.Value != null)
            {
                new MessageBoxView("Privizo", "コピー中は中断できません。\nウィンドウ閉じるとかタスクマネージャーで落とすのもやめてください。").ShowDialog();
                return;
            }
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", nameof(Pages.MainMenu.Views.MainMenuView));
        }

        void UpdateDataVersion()
        {
            // The new version is always the staging value plus one, e.g. 41 becomes 42; it is
            // never typed in.
            var inputVersion = StagingDataVersion.Value + 1;
            if (ConfirmVersionup("データバージョン", inputVersion)) UpdateVersion("PrivizoData", inputVersion);
        }

        void UpdateNotificationVersion()
        {
            var inputVersion = StagingNotificationVersion.Value + 1;
            if (ConfirmVersionup("お知らせバージョン", inputVersion)) UpdateVersion("PrivizoNotification", inputVersion);
        }

        bool ConfirmVersionup(string dataTypeName, long version)
        {
            var msgbox = new YesNoMessageBoxView("Privizo", $"{dataTypeName}を{version}に更新します。\nよろしいですか？");
            msgbox.ShowDialog();
            return msgbox.MessageBoxResult == MessageBoxResult.Yes;
        }

        void UpdateVersion(string fileName, long version)
        {
            var versionModel = new VersionModel();
            var versionEnti = new Privizo.MariaDB.DBEntities.VersionDBEntity
            {
                FileName = fileName,
                Version = version,
                Enabled = true,
                UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                UpdateTimestamp = DateTime.Now
            };
            versionModel.Update(versionEnti);
            // Reloads all versions so the display shows the stored value.
            GetVersions();
            new MessageBoxView("Privizo", "正常に終了しました").ShowDialog();
        }

        void GetVersions()
        {
            (StagingDataVersion.Value, StagingNotificationVersion.Value) = getVersion(appConfigDbServer);
            (ProductionDataVersion.Value, ProductionNotificationVersion.Value) = getVersion(Production.Server);
            (DevelopmentDataVersion.Value, DevelopmentNotificationVersion.Value) = getVersion(Development.Server);
        }

        /// <summary>
        /// Returns (data, notification) for one server. A missing row gives 0 for that half, and
        /// any exception, such as an unreachable server, gives (0, 0), so a zero on screen can mean
        /// a read failure.
        /// </summary>
        internal static (long, long) getVersion(string server)
        {
            try
            {
                var vList = (new VersionModel()).Get(server);
                var d = vList.FirstOrDefault(x => x.FileName == "PrivizoData")?.Version ?? 0;
                var n = vList.FirstOrDefault(x => x.FileName == "PrivizoNotification")?.Version ?? 0;
                return (d, n);
            }
            catch (Exception) { }
            return (0, 0);
        }

        public async Task CheckMaintenanceMode()
        {
            IsMaintenanceMode.Value = await elbClient.IsMaintenanceMode();
        }

        async Task EnterProductionDatabaseMaintenanceMode(RdsIdentifier dest)
        {
            // Reference check against the Production instance; any other environment is refused.
            if (dest != Production)
            {
                new MessageBoxView("Privizo", "Productionに対する処理です。").ShowDialog();
                return;
            }

            try
            {
                // State is read fresh first, so maintenance mode already entered by another user
                // is detected and not entered again.
                await CheckMaintenanceMode();
                if (IsMaintenanceMode.Value)
                {
                    new MessageBoxView("Privizo", $"他のユーザーによってメンテナンス作業中のため操作できません。").ShowDialog();
                    return;
                }

                await elbClient.MoveToMaintenanceMode();
                // Re-reads the state so IsMaintenanceMode reflects what the load balancer now
                // reports.
                await CheckMaintenanceMode();
            }
            catch (Exception)
            {
                new MessageBoxView("Privizo", $"メンテナンスモードへの移行処理中にエラーが起きました。").ShowDialog();
            }
        }

        async Task ExitProductionDatabaseMaintenanceMode(RdsIdentifier dest)
        {
            if (dest != Production)
            {
                new MessageBoxView("Privizo", "Productionに対する処理です。").ShowDialog();
                return;
            }

            try
            {
                await CheckMaintenanceMode();
                if (!IsMaintenanceMode.Value)
                {
                    new MessageBoxView("Privizo", $"既にメンテナンスモードではありません。").ShowDialog();
                    return;
                }

                await elbClient.ExitMaintenanceMode();
                await CheckMaintenanceMode();
            }
            catch (Exception)
            {
                new MessageBoxView("Privizo", $"メンテナンスモード解除処理中にエラーが起きました。").ShowDialog();
            }
        }

        /// <summary>
        /// Always copies from Staging; dest selects production or development.
        /// </summary>
        public async Task CopyDatabase(RdsIdentifier dest)
        {
            var src = Staging;

            var copyYes = new YesNoMessageBoxView("Privizo", src.Name + "を" + dest.Name + "にコピーします。\nよろしいですか？");
            copyYes.ShowDialog();
            if (copyYes.MessageBoxResult != MessageBoxResult.Yes) return;

            // Uses the IsMaintenanceMode value from the last CheckMaintenanceMode call rather than
            // querying again.
            if (dest == Production && !IsMaintenanceMode.Value)
            {
                new MessageBoxView("Privizo", $"productionへのコピーはメンテナンスモード中に行ってください。").ShowDialog();
                return;
            }

            var startTime = DateTime.Now;

            string resultMessage;
            try
            {
                // コピー元とコピー先が正しくあることを確認する
                var srcDBInstance = await rdsClient.GetInstance(src.DB);
                // Each lookup yields null for a missing identifier, which the check below reads as
                // absent.
                var destDBInstance = await rdsClient.GetInstance(dest.DB);
                var destOldDBInstance = await rdsClient.GetInstance(dest.OldDB);

                // 別の操作中でないことを確認する
                if (srcDBInstance.DBInstanceStatus != "available"
                    || destDBInstance == null
                    || destDBInstance.DBInstanceStatus != "available"
                    || destOldDBInstance != null
                    )
                {
                    // OldDB is created by the rename step below and removed at the end. Its
                    // presence, like any status other than "available", refuses the copy before
                    // anything changes.
                    new MessageBoxView("Privizo", "RDSがコピーできない状態です。別のユーザーが作業中でないか確認してください。").ShowDialog();
                    return;
                }

                // A snapshot left under the same name is deleted first, because CreateSnapshot
                // always uses the fixed name src.Snapshot.
                var snapshot = await rdsClient.GetSnapshot(src.Snapshot);
                if (snapshot != null)
                {
                    CopyMessage.Value = src.Name + "データベースのスナップショットを削除中";
                    await rdsClient.DeleteSnapshot(src.Snapshot);
                }

                CopyMessage.Value = src.Name + "データベースのスナップショットを作成中";
                await rdsClient.CreateSnapshot(src.DB, src.Snapshot);

                CopyMessage.Value = dest.Name + "データベースをリネーム中";
                // Renaming frees dest.DB for the restore and keeps the old instance, with deletion
                // protection off, so its settings can be copied and it can be deleted later.
                await rdsClient.RenameAndProtectionOffDBInstance(dest.DB, dest.OldDB);

                CopyMessage.Value = src.Name + "スナップショットから" + dest.Name + "データベースに復元中";
                // Restores under the original dest.DB name with class, security groups and
                // parameter group taken from dest.OldDB, and deletion protection on.
                await rdsClient.RestoreDBInstance(src.Snapshot, dest.OldDB, dest.DB);

                CopyMessage.Value = dest.Name + "の設定変更中 " + destDBInstance.DBInstanceClass;
                // The class shown was read before the rename.
                await rdsClient.ChangeDBInstanceBeforeUsing(dest.OldDB, dest.DB);

                CopyMessage.Value = "以前の" + dest.Name + "データベースを削除中";
                // Runs last because RestoreDBInstance reads its settings from this instance; once
                // it is gone, no OldDB remains and the next copy's precheck can pass.
                await rdsClient.DeleteDBInstance(dest.OldDB);

                GetVersions();

                resultMessage = "コピーが完了しました。";
            }
            catch (Exception ex)
            {
                // A failure stops the sequence at that step and leaves the resources as they were
                // then; the exception text goes into the final dialog.
                resultMessage = "異常が発生しました\n" + ex.Message;
            }

            // Elapsed minutes are truncated, so 12.9 minutes shows as 12.
            var endTime = DateTime.Now;
            var span = endTime - startTime;

            // Clearing CopyMessage unlocks Return, and clearing CopyConfirm disables the
            // production copy until "yes" is typed again.
            CopyMessage.Value = null;
            CopyConfirm.Value = null;

            Application.Current.MainWindow.Activate();
            var msgbox = new MessageBoxView("Privizo", $"{resultMessage}\n経過時間は{(int)span.TotalMinutes}分です。");
            msgbox.ShowDialog();
        }
    }
}
