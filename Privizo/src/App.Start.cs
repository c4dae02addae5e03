/*
 * The client's start (Start, called by PrivizoApplication.OnStartup): logging from the NLog.config beside the program (logger
 * "logfile"), unhandled exceptions reported through the ErrorReporter, the user settings copied
 * into SettingsData, the Bootstrapper run, the main window kept with its view model and region
 * manager and shown; once it has rendered, its view model's RcRendered opens InitializeView.
 * Also the main window's state, the report copy and the file dialogs.
 */
using System;
using System.Windows;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Prism.Regions;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Managers;
using Privizo.Files;
using Privizo.Function.AutoDownloadSetting.View;
using Privizo.Function.Common.Utility;
using Privizo.Function.NewCreate.View;
using Privizo.Function.NewCreate.ViewModel;
using Privizo.Function.NewCreatePDFExcel.View;
using Privizo.Function.NewCreatePDFExcel.ViewModel;
using Privizo.Function.OldDataDownload.View;
using Privizo.Model.Utilities;
using Privizo.Pages.Start.ViewModel;
using Privizo.Properties;
using Privizo.SQLite.Configurations;
using Privizo.Updater;
using Privizo.View;
using Privizo.ViewModel;
using Privizo.WebClient;
using Reactive.Bindings;

namespace Privizo
{
    public partial class App
    {
        public static ReactivePropertySlim<ServerStatus> RpServerStatus { get; } = new ReactivePropertySlim<ServerStatus>(ServerStatus.None);

        // Kept untyped so that App loads where WPF is absent (its shared state serves the tests under Mono).
        static object privizoMainWindow;
        public static MainWindow PrivizoMainWindow { get => (MainWindow)privizoMainWindow; private set => privizoMainWindow = value; }
        public static MainWindowViewModel PrivizoMainWindowViewModel { get; private set; }
        public static IRegionManager PrivizoRegionManager { get; private set; }

        static ErrorReporter ErrorReporter { get; set; }

        /// <summary>
        /// Back to no open estimate.
        /// </summary>
        public static void Initialize()
        {
            RpConstructionManager.Value = null;
            RpCurrentFilePath.Value = string.Empty;
            RpIsChanged.Value = false;
            RpIsForceClose.Value = false;
            BackupFile.CurrentBackupFilePath = string.Empty;
            BackupFile.CurrentNewFileBackUpReason = string.Empty;
            BackupFile.ResetBackupOperationCount();
        }

        /// <summary>
        /// A restored backup is the open estimate: no other backup is offered meanwhile.
        /// </summary>
        public static void InitializeWhenLoadBackup()
        {
            IsBackupMessage = false;
        }

        /// <summary>
        /// A new estimate is unsaved from the start; its backups record why it was made.
        /// </summary>
        static void OpenNew(ConstructionManager manager, string backupReason)
        {
            manager.Construction.ExistsUnitPriceKindDB.Value = DBUtility.ExistsUnitPriceKindDB(manager.Construction);
            manager.Construction.IsNeedToUpdateUnitPriceKind.Value = UnitPriceKindUtility.IsNeedToUpdateUnitPriceKind(manager.Construction);
            Initialize();
            Open(manager, string.Empty);
            BackupFile.CurrentNewFileBackUpReason = backupReason;
            RpIsChanged.Value = true;
        }

        /// <summary>
        /// Runs at the start of the WPF application (PrivizoApplication.OnStartup).
        /// </summary>
        public static void Start(Application application)
        {
            application.DispatcherUnhandledException += (sender, args) => ReportUnhandled(args.Exception);
            AppDomain.CurrentDomain.UnhandledException += (sender, args) => ReportUnhandled(args.ExceptionObject as Exception);

            LoadSettings();
            TextBoxBehavior.Register();

            var bootstrapper = new Bootstrapper();
            bootstrapper.Run();

            var container = bootstrapper.Container;
            Current.UpdaterConfiguration = new ClientUpdaterConfiguration
            {
                DatabaseRootDirectory = SQLiteConfiguration.InitialDirectory,
                WebClientFactory = container.Resolve<WebClientFactory>(),
                LicenseManager = container.Resolve<LicenseManager>(),
                TemporaryLicenseManager = container.Resolve<TemporaryLicenseManager>(),
            };
            container.RegisterInstance<UpdaterConfiguration>(Current.UpdaterConfiguration);
            ErrorReporter = container.Resolve<ErrorReporter>();

            PrivizoMainWindow = (MainWindow)bootstrapper.Shell;
            PrivizoMainWindowViewModel = PrivizoMainWindow.ViewModel;
            PrivizoRegionManager = container.Resolve<IRegionManager>();

            PrivizoMainWindow.ContentRendered += (sender, args) => PrivizoMainWindowViewModel.RcRendered.Execute();
            PrivizoMainWindow.Show();
        }

        /// <summary>
        /// Runs when the WPF application ends.
        /// </summary>
        public static void Exit()
        {
            ErrorReporter?.Dispose();
        }

        static void ReportUnhandled(Exception exception)
        {
            Logger.Fatal(exception, "未処理の例外");
            ErrorReporter?.AddError(exception).Wait();
        }

        /// <summary>
        /// Builds the report copy of the open estimate.
        /// </summary>
        public static void InitReportConstruction()
        {
            var manager = new ReportConstructionManager();
            ReportCoreContext.SetInstance(manager);
            manager.Reflect(PrivizoFile.Deserialize(PrivizoFile.Serialize(RpConstructionManager.Value.Construction)));
            ReportManager.SetConstructionManager(manager);
            RpReportConstructionManager.Value = manager;
        }

        public static void ShowNewCreateDialog()
        {
            var dialog = new NewCreateDialog { Owner = PrivizoMainWindow };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            var vm = (NewCreateDialogViewModel)dialog.DataContext;
            var manager = new ConstructionManager();
            CoreContext.SetInstance(manager);
            manager.CreateNewConstruction(
                new ConstructionNameElement(vm.RpConstructionName.Value),
                new ConstructionTypeElement(vm.RpConstructionType.Value),
                new BusinessClassificationTypeElement(vm.RpBusinessClassificationType.Value),
                new LicenseDistrictCodeElement(vm.RpSelectedLicenseDistrict.Value.Key, vm.RpSelectedLicenseDistrict.Value.Value),
                new OrdererCodeElement(vm.RpSelectedOrderer.Value.Key, vm.RpSelectedOrderer.Value.Value),
                new UnitPriceDistrictCodeElement(vm.RpSelectedUnitPriceDistrict.Value.Key, vm.RpSelectedUnitPriceDistrict.Value.Value),
                new UnitPriceYearEntity(
                    new UnitPriceYearElement(vm.RpSelectedUnitPriceYear.Value.Year),
                    new UnitPriceMonthElement(vm.RpSelectedUnitPriceMonth.Value.Month),
                    new UnitPriceRevisionElement(vm.RpSelectedUnitPriceRevision.Value.Revision)),
                vm.RpSelectedOrderer.Value.DefaultStackViewType,
                vm.RpSelectedOrderer.Value.DefaultStackFixLevel);
            OpenNew(manager, BackupFile.BackUpReasonNewFile);
        }

        public static void ShowReadPDFExcelDialog()
        {
            var dialog = new NewCreatePDFExcelDialog { Owner = PrivizoMainWindow };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            OpenNew(((NewCreatePDFExcelDialogViewModel)dialog.DataContext).NewCreatePDFExcelDialogM.ConstructionManagerData, BackupFile.BackUpReasonPDF);
        }

        public static void ShowOldDataDownloadDialog()
        {
            new OldDataDownloadView { Owner = PrivizoMainWindow }.ShowDialog();
        }

        /// <summary>
        /// Also run on a thread of its own at the first start, so it shows its window without an
        /// owner.
        /// </summary>
        public static void ShowAutoDownloadSetting()
        {
            using (var view = new AutoDownloadSettingView(true))
            {
                view.ShowDialog();
            }
        }

        const string PrivizoFilter = "Privizoファイル (*.privizo)|*.privizo|すべてのファイル (*.*)|*.*";

        public static string ShowOpenFileDialog() => ShowDialog(new OpenFileDialog { Filter = PrivizoFilter });

        public static string ShowOpenFileDialogExcelCSV() =>
            ShowDialog(new OpenFileDialog { Filter = "Excel・CSVファイル (*.xlsx;*.xls;*.csv)|*.xlsx;*.xls;*.csv|すべてのファイル (*.*)|*.*" });

        public static string ShowSaveFileDialog() => ShowSaveDialog(PrivizoFilter, "privizo");

        public static string ShowExportJohdekiBestDialog() => ShowSaveDialog("XMLファイル (*.xml)|*.xml", "xml");

        public static string ShowExportDekispartDialog() => ShowSaveDialog("XMLファイル (*.xml)|*.xml", "xml");

        public static string ShowExportExtrendMusashiDialog() => ShowSaveDialog("ZIPファイル (*.zip)|*.zip", "zip");

        static string ShowSaveDialog(string filter, string extension) => ShowDialog(new SaveFileDialog
        {
            Filter = filter,
            DefaultExt = extension,
            FileName = RpConstructionManager.Value?.Construction?.ConstructionName?.Value ?? string.Empty,
        });

        /// <summary>
        /// The chosen path, or empty when the dialog is cancelled.
        /// </summary>
        static string ShowDialog(FileDialog dialog) => dialog.ShowDialog(PrivizoMainWindow) == true ? dialog.FileName : string.Empty;
    }
}
