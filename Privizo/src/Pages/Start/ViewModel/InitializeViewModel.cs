/*
 * Runs the startup screen. The constructor wires up the reactive properties and commands, then
 * starts Initialize. Initialize works on a pool thread: it copies the license database to a backup
 * when no backup exists yet, creates the user databases, installs a newer version through the
 * updater (and closes the client for it), checks the licenses (a valid system license, else a
 * temporary one, else the license list), opens the auto-download settings when they are missing,
 * collects the unit-price years that are missing locally, refreshes the data (restoring the backup
 * when the refresh is cancelled or fails), and on success moves the main region to the start view.
 * If a step fails, the screen shows that error and the retry command calls Initialize again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using NLog;

using Prism.Mvvm;
using Prism.Regions;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Privizo.Files;
using Privizo.Function.Common.Utility;
using Privizo.Model.Notifiers;
using Privizo.Model.OriginalBasicUnitPrice;
using Privizo.Model.OriginalMaterial;
using Privizo.Model.RecentUsedReport;
using Privizo.Pages.Start.View;
using Privizo.Properties;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using Privizo.ViewModel.Common;
using Privizo.WebAPI.Entities.Licenses;
using Privizo.WebAPI.Entities.Versions;
using Privizo.WebClient;
using Privizo.Common.Utility;


namespace Privizo.Pages.Start.ViewModel
{
    /// <summary>
    /// With KeepAlive false, Prism drops this view from the region after navigating away, so each
    /// navigation here builds a new instance and runs startup again.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public class InitializeViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// The parent of the folder that holds the running assembly, for example root\bin\app.exe
        /// gives root; the updater and the update download are placed under it.
        /// </summary>
        static readonly string SystemRootDirectory = Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName;
        /// <summary>
        /// UpdateSystem checks for this file first and skips the whole update when it is absent.
        /// </summary>
        static readonly string UpdaterFilePath = Path.Combine(SystemRootDirectory, @"PrivizoSystemUpdater", @"Privizo.SystemUpdater.exe");

        /// <summary>
        /// Compares the version stored in the local version database with the version the server
        /// reports for the same file name.
        /// </summary>
        public sealed class VersionModel
        {
            private readonly WebClientFactory webClientFactory;

            public VersionModel(WebClientFactory webClientFactory)
            {
                this.webClientFactory = webClientFactory;
            }

            public long ClientVersion { get; private set; }

            public long ServerVersion { get; private set; }

            /// <summary>
            /// Returns true without contacting the server when the local version database file is
            /// missing, and ClientVersion and ServerVersion then keep their earlier values. With
            /// local 3 and server 5 the result is true, and with 5 and 5 it is false.
            /// </summary>
            public async Task<bool> ExistsNewVersion(string fileName)
            {
                if (File.Exists(Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetVersion())))
                {
                    // A missing local record reads as 0, so any positive server version counts as
                    // newer.
                    ClientVersion = GetClientVersion(fileName)?.Version ?? 0;
                    // The local read happens before the request; a failing request propagates to
                    // the caller instead of returning false.
                    ServerVersion = (await GetServerVersion(fileName)).Version;
                    return ClientVersion < ServerVersion;
                }
                else
                {
                    return true;
                }
            }

            private VersionDBEntity GetClientVersion(string fileName)
            {
                var versionDBLibrary = new VersionDBLibrary();
                return versionDBLibrary.Select(fileName);
            }

            private Task<VersionEntity> GetServerVersion(string fileName)
            {
                // Each call builds a new VersionConnection from the injected factory.
                return webClientFactory.Create<VersionConnection>().GetVersion(fileName);
            }
        }

        public InitializeViewModel(
            NLog.ILogger logger,
            IRegionManager regionManager,
            LicenseManager licenseManager,
            TemporaryLicenseManager temporaryLicenseManager,
            DataUpdaterViewModel dataUpdater,
            DatabaseMigration databaseMigration,
            UserDatabaseMigration userDatabaseMigration,
            WebClientFactory webClientFactory)
        {
            // Version.Parse throws when the file version is not in dotted numeric form;
            // UpdateSystem compares this value with the latest installer version.
            LocalVersion = Version.Parse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);

            // These are created before the design-mode check, so bindings get non-null objects
            // even in the designer, where the constructor returns early.
            RpMessage = new ReactivePropertySlim<string>();
            RpErrorMessage = new ReactivePropertySlim<string>();
            RcInitialize = new AsyncReactiveCommand();
            RpProgress = new ReactivePropertySlim<ProgressViewModel>();

            DataDownloadAllowCancelNotifier = new DataDownloadAllowCancelNotifier();

            RpIsCancelButtonEnabled = new ReactivePropertySlim<bool>(false);
            RcCancel = new ReactiveCommand();

            // In the designer, the services stay null and no startup work runs.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }

            Logger = logger;
            RegionManager = regionManager;
            LicenseManager = licenseManager;
            TemporaryLicenseManager = temporaryLicenseManager;
            DataUpdater = dataUpdater;
            DatabaseMigration = databaseMigration;
            UserDatabaseMigration = userDatabaseMigration;
            WebClientFactory = webClientFactory;

            // データダウンロード中止要求のコマンドを設定する
            RcCancel.Subscribe(Cancel);
            DataDownloadAllowCancelNotifier.Received += DataDownloadAllowCancelNotifier_Received;

            Logger.Info($"起動 {LocalVersion}");

            // Because the handler awaits Initialize, the async command stays disabled for the
            // whole run, so repeated clicks cannot start overlapping runs.
            RcInitialize.Subscribe(async x =>
            {
                await Initialize();
            });

            // This call is not awaited, so the constructor returns at once and the view appears
            // while startup continues in the background.
            Initialize();
        }

        public ILogger Logger { get; }

        public ReactivePropertySlim<string> RpMessage { get; }

        public ReactivePropertySlim<string> RpErrorMessage { get; }

        public AsyncReactiveCommand RcInitialize { get; }

        public ReactivePropertySlim<ProgressViewModel> RpProgress { get; }

        IRegionManager RegionManager { get; }

        DataUpdaterViewModel DataUpdater { get; }

        LicenseManager LicenseManager { get; }

        TemporaryLicenseManager TemporaryLicenseManager { get; }

        DatabaseMigration DatabaseMigration { get; }

        WebClientFactory WebClientFactory { get; }

        UserDatabaseMigration UserDatabaseMigration { get; }

        /// <summary>
        /// Read and parsed on every access; bool.Parse throws if the setting is missing or is not
        /// true or false.
        /// </summary>
        static bool IsStandalone => bool.Parse(System.Configuration.ConfigurationManager.AppSettings["IsStandalone"]);

        /// <summary>
        /// Base address for ClientAppConnection in UpdateSystem, read from application settings on
        /// every access.
        /// </summary>
        static string InstallerBaseUrl => System.Configuration.ConfigurationManager.AppSettings["InstallerBaseUrl"];

        public DataDownloadAllowCancelNotifier DataDownloadAllowCancelNotifier { get; }

        public ReactivePropertySlim<bool> RpIsCancelButtonEnabled { get; }

        public ReactiveCommand RcCancel { get; }

        /// <summary>
        /// Each call returns a new connection of the given type from the shared WebClientFactory.
        /// </summary>
        protected T Api<T>() where T : ConnectionBase, new()
        {
            return WebClientFactory.Create<T>();
        }

        /// <summary>
        /// [Initialize.xamlからも呼び出す処理]
        /// ViewModel生成時の起動処理です
        /// </summary>
        public async Task Initialize()
        {
            // Clears the error, the progress and the temporary-term label, so a retry starts from
            // an empty screen.
            RpErrorMessage.Value = null;
            RpProgress.Value = null;
            App.RpValidTemporaryTerm.Value = string.Empty;
            TemporaryLicenseManager.IsStartAtTemporaryLicenseMode = false;

            // The steps run on the thread pool; the task yields true only when the start may go
            // on to the start view.
            var r = await Task.Run(async () =>
            {
                // バックアップファイルを作成する
                CreateUnitPriceYearsBackup();

                // InitializeException and network failures are handled here; a failure in
                // CreateUnitPriceYearsBackup propagates out of Task.Run and out of Initialize.
                try
                {
                    CreateUserDatabase();

                    // 新しいバージョンがあれば、アップデーターがインストールして再起動するので終了する
                    try
                    {
                        if (!IsStandalone && await UpdateSystem())
                        {
                            Shutdown();
                            return false;
                        }
                    }
                    catch (HttpRequestException ex)
                    {
                        // オフラインでも一時ライセンスで起動できるよう、確認できなければそのまま続ける
                        Logger.Info(ex, "アップデート確認失敗");
                    }

                    // ライセンスを確認する（スタンドアロンでは一時ライセンスのみ）
                    var licenseMessage = "有効なシステムライセンスがありません。";
                    try
                    {
                        if (!IsStandalone)
                        {
                            await LicenseManager.LoadLicense();
                        }
                    }
                    catch (InitializeException ex)
                    {
                        licenseMessage = ex.InnerException is HttpRequestException hex ? CreateNetworkErrorMessage(hex) : ex.Message;
                    }
                    if (LicenseManager.HasMultiSystemLicense)
                    {
                        NavigateLicense("有効なシステムライセンスが複数あります。不要なライセンスは解除してください。");
                        return false;
                    }
                    if (!LicenseManager.HasValidSystemLicense && !await StartUpByTemporaryLicense())
                    {
                        NavigateLicense(licenseMessage);
                        return false;
                    }
                    App.RpValidPeriod.Value = (LicenseManager.SystemLicense?.ValidEndDate ?? TemporaryLicenseManager.TemporaryValidEndDate)?.ToString("yyyy年M月d日") ?? string.Empty;

                    // 一時ライセンスではサーバーに接続しないので、データを更新せずに開始する
                    if (TemporaryLicenseManager.IsStartAtTemporaryLicenseMode)
                    {
                        App.RpServerStatus.Value = ServerStatus.NotConnection;
                        return true;
                    }

                    WebClientFactory.ProductKey = LicenseManager.ProductKey;
                    if (!File.Exists(AutoDownloadSettingDBFile.DatabaseFilePath))
                    {
                        await OpenAutoDownloadSetting();
                    }
                    await SetUpdateRequiredData();

                    // データを更新する（中止・失敗したらバックアップから戻す）
                    RpMessage.Value = "データ更新中";
                    RpProgress.Value = DataUpdater.Progress;
                    try
                    {
                        await DataUpdater.Update();
                        await DataUpdater.UpdateNotification();
                        DeleteUnitPriceYearsBackup();
                    }
                    catch (Exception ex)
                    {
                        RestoreBackup(IsLicenseChanged);
                        if (!(ex is OperationCanceledException))
                        {
                            throw;
                        }
                    }
                }
                catch (InitializeException ex)
                {
                    RpErrorMessage.Value = ex.Message;
                    Logger.Error(ex);
                    // The retry command turns itself back on when this run ends, so the user can
                    // run Initialize again after reading the error.
                    return false;
                }
                catch (HttpRequestException ex)
                {
                    RpErrorMessage.Value = CreateNetworkErrorMessage(ex);
                    return false;
                }

                return true;
            });
            // The view navigates away only after a successful run; after a failure the screen
            // stays and shows the error message.
            if (r)
            {
                RegionManager.RequestNavigate(ViewRegions.MainViewFull,
                    nameof(StartView));
            }
        }

        /// <summary>
        /// アップデーターがインストールして再起動するので、クライアントを終了する
        /// </summary>
        void Shutdown()
        {
            Application.Current.Dispatcher.Invoke(Application.Current.Shutdown);
        }

        /// <summary>
        /// Returns true only after a newer installer was downloaded and the updater process was
        /// started. It returns false when the updater is absent or the local version is not older.
        /// </summary>
        async Task<bool> UpdateSystem()
        {
            if (File.Exists(UpdaterFilePath) == false)
            {
                Logger.Info("アップデーターがないのでアップデートしません。");
                return false;
            }

            var conn = new ClientAppConnection(InstallerBaseUrl);
            var version = await conn.GetLatestVersion();
            if (LocalVersion < version)
            {
                Logger.Info($"アップデート {LocalVersion}→{version}");
                // アップデートを配置するパス
                var downloadPath = Path.Combine(SystemRootDirectory, "UpdateTemporary", "PrivizoUpdate.exe");

                // A maximum of 100 lets the percentage from ProgressChanged be assigned directly
                // as the bar value.
                RpProgress.Value = new ProgressViewModel(100);
                conn.ProgressChanged += (_, __, percentage) =>
                {
                    RpProgress.Value.RpValue.Value = percentage;
                };
                await conn.Download(version, downloadPath);
                // Clearing the progress hides the bar before the updater process is started.
                RpProgress.Value = null;
                // Passes the path of the file that is currently open, so the updater receives it
                // together with the installer.
                ExecuteUpdater(downloadPath, App.RpCurrentFilePath.Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// アップデーターの実行
        /// </summary>
        /// <param name="installerPath">インストーラのパス</param>
        /// <param name="privizoFilePath">算定を開いたままだったら算定ファイルのパス</param>
        void ExecuteUpdater(string installerPath, string privizoFilePath)
        {
            // The arguments are the process id, the installer path, the assembly path and the open
            // file path, each path in quotes. An empty file path becomes "", which keeps four
            // arguments. For example: 1234 "inst.exe" "app.exe" "".
            var startInfo = new ProcessStartInfo
            {
                FileName = UpdaterFilePath,
                Arguments = $"{Process.GetCurrentProcess().Id} \"{installerPath}\" \"{Assembly.GetExecutingAssembly().Location}\" {(string.IsNullOrEmpty(privizoFilePath) ? "\"\"" : $"\"{privizoFilePath}\"")}",
            };
            // Disposing releases only this process handle; the updater keeps running on its own.
            using (Process.Start(startInfo))
            {

            }
        }

        /// <summary>
        /// 通信におけるネットワークエラーを作成する
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        string CreateNetworkErrorMessage(HttpRequestException ex)
        {
            // When the inner exception is a WebException, its status name is used, for example
            // Timeout. Otherwise the inner message is used, or the outer message when there is no
            // inner exception.
            string innerMessage;
            if (ex.InnerException is System.Net.WebException wex)
            {
                innerMessage = wex.Status.ToString();
            }
            else
            {
                innerMessage = ex.InnerException?.Message ?? ex.Message;
            }
            Logger.Info(ex, "ネットワークエラー");
            return "ネットワークの不調により処理を中断しました。\n詳細:" + innerMessage;
        }

        /// <summary>
        /// 一時ライセンスで起動する
        /// </summary>
        async Task<bool> StartUpByTemporaryLicense()
        {
            // When the loaded temporary license is valid, this fills the shared expiry label, logs
            // the start and end dates, and sets temporary-license mode; otherwise it changes
            // nothing and returns false.
            await this.TemporaryLicenseManager.LoadTemporaryLicense();
            if (this.TemporaryLicenseManager.HasValidTemporaryLicense)
            {
                // 利用可能期間を一箇所にして、コントロールをバインドが使うようにする。
                App.RpValidTemporaryTerm.Value = $"有効期限:{TemporaryLicenseManager.TemporaryValidEndDate.Value.ToString("yyyy年MM月dd日")}";
                Logger.Info($"一時ライセンスあるので起動 {TemporaryLicenseManager.TemporaryValidStartDate:yyyy/MM/dd}～{TemporaryLicenseManager.TemporaryValidEndDate:yyyy/MM/dd}");
                TemporaryLicenseManager.IsStartAtTemporaryLicenseMode = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// ライセンス画面へ
        /// </summary>
        /// <param name="message"></param>
        void NavigateLicense(string message)
        {
            // LicenseListView reads the message from the InitialMessage key.
            var param = new NavigationParameters();
            param.Add("InitialMessage", message);

            // Dispatcher.Invoke moves the navigation onto the UI thread, because callers may run
            // on a pool thread like the one Initialize uses.
            Application.Current.Dispatcher.Invoke(() =>
            {
                RegionManager.RequestNavigate(
                    ViewRegions.MainViewFull,
                    nameof(LicenseListView),
                    param);
            });
        }

        /// <summary>
        /// 元単価DB作成
        /// </summary>
        void CreateUserDatabase()
        {
            #region ユーザーデータベース作成

            // 元単価
            try
            {
                // The three databases are created in order. The first failure is wrapped in an
                // InitializeException carrying its own resource message and stops the later
                // creations; Initialize shows that message.
                OriginalBasicUnitPriceDBManager.CreateNewDBFile();
            }
            catch (Exception ex)
            {
                throw new InitializeException(ErrorMessageResource.DB0006, ex);
            }

            // 最近使用した帳票
            try
            {
                RecentUsedReportDBManager.CreateNewDBFile();
            }
            catch (Exception ex)
            {
                throw new InitializeException(ErrorMessageResource.DB0008, ex);
            }

            // 元資材
            try
            {
                OriginalMaterialDBManager.CreateNewDBFile();
            }
            catch (Exception ex)
            {
                throw new InitializeException(ErrorMessageResource.DB0009, ex);
            }

            #endregion
        }

        /// <summary>
        /// 自動ダウンロードへ
        /// </summary>
        async Task OpenAutoDownloadSetting()
        {
            // A database file that already exists is left untouched, and the window is shown
            // straight away.
            if (!File.Exists(AutoDownloadSettingDBFile.DatabaseFilePath))
            {
                // データファイルが存在しないので、新規作成する

                // フォルダがなければ作成する
                var dir = Path.GetDirectoryName(AutoDownloadSettingDBFile.DatabaseFilePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // ファイル作成
                SQLiteConnection.CreateFile(AutoDownloadSettingDBFile.DatabaseFilePath);
                // The password is set, and that connection is closed, before a second connection
                // opens the file to create the table.
                using (var autoDownloadSettingDBLibrary = new AutoDownloadSettingDBLibrary())
                {
                    autoDownloadSettingDBLibrary.SetDatabasePassword(true);
                }

                using (var autoDownloadSettingDBLibrary = new AutoDownloadSettingDBLibrary())
                {
                    autoDownloadSettingDBLibrary.BeginTransaction();
                    try
                    {
                        autoDownloadSettingDBLibrary.CreateTable();
                        autoDownloadSettingDBLibrary.Commit();
                    }
                    catch
                    {
                        // The connection is closed before the partly built file is deleted.
                        // Otherwise the File.Exists check above would skip creation on the next
                        // call and keep a file without its table.
                        autoDownloadSettingDBLibrary.Dispose();
                        File.Delete(AutoDownloadSettingDBFile.DatabaseFilePath);
                        throw new Exception();
                    }
                }
            }

            // WPF windows need an STA thread, so the settings window runs on its own thread. Join
            // blocks a pool thread rather than the caller, and the await ends when
            // ShowAutoDownloadSetting returns.
            await Task.Run(() =>
            {
                Thread thread = new Thread(new ThreadStart(App.ShowAutoDownloadSetting));
                thread.SetApartmentState(ApartmentState.STA);
                //* スレッドの開始
                thread.Start();
                //* スレッドの終了待ち
                thread.Join();
            });
        }

        /// <summary>
        /// ライセンスが契約しているデータで、更新が必要な情報をローカルに格納する
        /// </summary>
        async Task SetUpdateRequiredData()
        {
            // ローカルのデータを読み込む
            // 自動ダウンロード設定
            // 単価区分
            var autoDownloadSettingsUnitPriceDistricts = default(IEnumerable<AutoDownloadSettingUnitPriceDistrictDBEntity>);
            // 単価年度
            var updateRequiredDatas = new List<UnitPriceYearsEntity>();
            // For each valid data license, this keeps the districts chosen in the auto-download
            // settings and their years whose IsDownloadTarget is 1. It lists every such year that
            // has no local row with the same district, year, month and revision.
            using (var autoDownloadSettingDBLibray = new AutoDownloadSettingDBLibrary())
            {
                autoDownloadSettingsUnitPriceDistricts = autoDownloadSettingDBLibray.SelectAllUnitPriceDistricts();
                var localUnitPriceYears = default(IEnumerable<UnitPriceYearsDBEntity>);
                // Local years are read only when the license database file exists; otherwise
                // localUnitPriceYears stays null and every target year counts as required.
                if (File.Exists(new LicenseDBFile().DatabaseFilePath))
                {
                    using (var unitPriceYearDBLibrary = new UnitPriceYearsDBLibrary())
                    {
                        localUnitPriceYears = unitPriceYearDBLibrary.Select();
                    }
                }

                foreach (var unlockingKeyOrder in LicenseManager.ValidDataLicenses)
                {
                    // One request per license, made in turn; a failing request stops the scan
                    // before the shared list is replaced.
                    var unitPriceDistrictsData = await Api<LicenseConnection>().GetLicenseDistrict(unlockingKeyOrder.ProductKey);
                    foreach (var orderer in unitPriceDistrictsData.Orderers)
                    {
                        // 自動ダウンロード設定で指定されている単価区分に絞り込む
                        foreach (var unitPriceDistrict in orderer.UnitPriceDistricts.Where(x => autoDownloadSettingsUnitPriceDistricts.Any(y => y.UnitPriceDistrictCode == x.UnitPriceDistrictCode)))
                        {
                            foreach (var unitPriceYear in unitPriceDistrict.UnitPriceYears.Where(x => x.IsDownloadTarget == 1))
                            {
                                // For example, a server year 2023, month 4, revision 2 is added
                                // when the local rows hold only revision 1 for that district and
                                // month.
                                if (localUnitPriceYears == null || !localUnitPriceYears.Any(x =>
                                    x.UnitPriceDistrictCode == unitPriceYear.UnitPriceDistrictCode &&
                                    x.UnitPriceYear == unitPriceYear.UnitPriceYear &&
                                    x.UnitPriceMonth == unitPriceYear.UnitPriceMonth &&
                                    x.UnitPriceRevision == unitPriceYear.UnitPriceRevision))
                                {
                                    updateRequiredDatas.Add(unitPriceYear);
                                }
                            }
                        }
                    }
                }
                // The shared list is replaced as a whole, so entries from an earlier scan do not
                // remain.
                App.UpdateRequiredDatas.Clear();
                App.UpdateRequiredDatas.AddRange(updateRequiredDatas);
            }
        }

        /// <summary>
        /// 処理を中止する
        /// </summary>
        void Cancel()
        {
            // The message appears at once; DataUpdater.Cancel performs the actual stop.
            RpMessage.Value = "キャンセル中";
            DataUpdater.Cancel();
        }

        /// <summary>
        /// バックアップのコピーを作成する
        /// </summary>
        void CreateUnitPriceYearsBackup()
        {
            var licenceFileName = DBFilePath.GetLicense();
            var backupLicenceFileName = DBFilePath.GetLicenseBackup();

            var source = new FileInfo(Path.Combine(SQLiteConfiguration.InitialDirectory, licenceFileName));
            var backup = Path.Combine(SQLiteConfiguration.InitialDirectory, backupLicenceFileName);
            var backupInfo = new FileInfo(backup);
            // The copy is made only when the license database exists and no backup is present, so
            // an existing backup is never overwritten and still holds the older state.
            if (source.Exists && !backupInfo.Exists)
            {
                source.CopyTo(backup, false);
            }
        }

        /// <summary>
        /// バックアップファイルを削除する
        /// </summary>
        void DeleteUnitPriceYearsBackup()
        {
            // Deleting is skipped when the backup is not there, so repeated calls are harmless.
            var backupFile = new FileInfo(Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetLicenseBackup()));
            if (backupFile.Exists)
            {
                backupFile.Delete();
            }
        }

        /// <summary>
        /// バックアップからの復元
        /// </summary>
        async void RestoreBackup(bool deleteUnitPriceYears)
        {
            // バックアップファイルがあるか確認する
            if (new FileInfo(Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetLicenseBackup())).Exists)
            {
                // 単価年度のバックアップから復元する
                await RestoreUnitPriceYears(BackupRestoreType.Restore);
                DeleteUnitPriceYearsBackup();
            }
            else if (deleteUnitPriceYears)
            {
                // データごと削除する
                await RestoreUnitPriceYears(BackupRestoreType.DeleteOnly);
            }


            // パスが変わったので、一旦移動させる
            ExchangeFile(DBFilePath.GetSiteClosingCorrectionAccomplishCode(), DBFilePath.GetSiteClosingCorrectionAccomplishCodeBackup());
            ExchangeFile(DBFilePath.GetMaster(), DBFilePath.GetMasterBackup());
            ExchangeFile(DBFilePath.GetCorrectionCode(), DBFilePath.GetCorrectionCodeBackup());
            ExchangeFile(DBFilePath.GetBasicUnitPriceAggregate(), DBFilePath.GetBasicUnitPriceAggregateBackup());
        }

        async Task RestoreUnitPriceYears(BackupRestoreType backupRestoreType)
        {
            // The product key is set on the shared factory, and DataUpdater receives that factory
            // and the database root before the restore request is made.
            WebClientFactory.ProductKey = LicenseManager.ProductKey;
            DataUpdater.Config.WebClientFactory = WebClientFactory;
            DataUpdater.Config.DatabaseRootDirectory = SQLiteConfiguration.InitialDirectory;
            await DataUpdater.RestoreUnitPriceYearsBackup(backupRestoreType);
        }

        /// <summary>
        /// When the backup exists, the original is deleted and the backup is moved into its name;
        /// FileInfo.Delete does not throw when the original is absent. Without a backup, nothing
        /// changes.
        /// </summary>
        void ExchangeFile(string originalFileName, string backupFileName)
        {
            var backup = new FileInfo(Path.Combine(SQLiteConfiguration.InitialDirectory, backupFileName));
            if (backup.Exists)
            {
                var original = new FileInfo(Path.Combine(SQLiteConfiguration.InitialDirectory, originalFileName));
                original.Delete();
                backup.MoveTo(Path.Combine(SQLiteConfiguration.InitialDirectory, originalFileName));
            }
        }

        /// <summary>
        /// Enables the cancel button once a download reports that it can be cancelled.
        /// </summary>
        void DataDownloadAllowCancelNotifier_Received(object sender, EventArgs e)
        {
            RpIsCancelButtonEnabled.Value = true;
        }

        /// <summary>
        /// Returning false makes Prism build a new instance for each navigation to this view
        /// instead of reusing one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The flag is read only when the key is present; the cast throws if the value is not a
            // bool.
            if (navigationContext.Parameters.Any(x => x.Key == "IsFromLicense"))
            {
                IsLicenseChanged = (bool)navigationContext.Parameters["IsFromLicense"];
            }
        }

        /// <summary>
        /// Set only by OnNavigatedTo from the IsFromLicense parameter; it stays false otherwise.
        /// </summary>
        bool IsLicenseChanged;

        readonly Version LocalVersion;
    }
}
