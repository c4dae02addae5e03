/*
 * The client's shared state, read by the screens and models as App.X: the open estimate
 * (RpConstructionManager, null while none is open) and its report copy, the estimate's file and
 * change state, the user settings by name and the data that needs a download. Opening an estimate
 * builds its ConstructionManager and makes it the CoreContext. A plain class, so the models that
 * read it also run where WPF does not (the WPF application is PrivizoApplication, App.xaml); the
 * start, the main window, the dialogs and the resets of the estimate state are in App.Start.cs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using NLog;
using Privizo.Core;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Managers;
using Privizo.Pages.Start.ViewModel;
using Privizo.Properties;
using Privizo.WebAPI.Entities.Licenses;
using Reactive.Bindings;

namespace Privizo
{
    public partial class App
    {
        static readonly ILogger Logger = LogManager.GetLogger("logfile");

        /// <summary>
        /// The running client's App (its UpdaterConfiguration is set at start).
        /// </summary>
        public static App Current { get; } = new App();

        /// <summary>
        /// The user settings by name, copied from Settings at start.
        /// </summary>
        public static Dictionary<string, object> SettingsData { get; } = new Dictionary<string, object>();

        public static ReactivePropertySlim<ConstructionManager> RpConstructionManager { get; } = new ReactivePropertySlim<ConstructionManager>();
        public static ReactivePropertySlim<ReportConstructionManager> RpReportConstructionManager { get; } = new ReactivePropertySlim<ReportConstructionManager>();
        public static ReactivePropertySlim<string> RpCurrentFilePath { get; } = new ReactivePropertySlim<string>(string.Empty);
        public static ReactivePropertySlim<bool> RpIsChanged { get; } = new ReactivePropertySlim<bool>();
        public static ReactivePropertySlim<bool> RpIsForceClose { get; } = new ReactivePropertySlim<bool>();
        public static ReactivePropertySlim<bool> RpIsDragging { get; } = new ReactivePropertySlim<bool>();
        public static ReactivePropertySlim<string> RpValidPeriod { get; } = new ReactivePropertySlim<string>(string.Empty);
        public static ReactivePropertySlim<string> RpValidTemporaryTerm { get; } = new ReactivePropertySlim<string>(string.Empty);

        /// <summary>
        /// Unit-price years whose data must be downloaded before use.
        /// </summary>
        public static ObservableCollection<UnitPriceYearsEntity> UpdateRequiredDatas { get; } = new ObservableCollection<UnitPriceYearsEntity>();

        /// <summary>
        /// Whether the start screen may offer a backup left by an unexpected end.
        /// </summary>
        public static bool IsBackupMessage { get; set; } = true;

        /// <summary>
        /// The report settings and data of the report copy (InitReportConstruction).
        /// </summary>
        public static ReportManager ReportManager { get; } = new ReportManager();

        /// <summary>
        /// The updaters' settings, handed to the data-update screens by the container.
        /// </summary>
        public ClientUpdaterConfiguration UpdaterConfiguration { get; private set; }

        /// <summary>
        /// Copies the user settings into SettingsData.
        /// </summary>
        public static void LoadSettings()
        {
            foreach (SettingsProperty property in Settings.Default.Properties)
            {
                SettingsData[property.Name] = Settings.Default[property.Name];
            }
        }

        /// <summary>
        /// Opens a construction read from a file (an empty path for a backup or a new estimate).
        /// </summary>
        public static void ReflectConstruction(ConstructionEntity construction, string filePath)
        {
            var manager = new ConstructionManager();
            manager.Reflect(construction);
            Open(manager, filePath);
        }

        static void Open(ConstructionManager manager, string filePath)
        {
            CoreContext.SetInstance(manager);
            RpCurrentFilePath.Value = filePath;
            RpIsChanged.Value = false;
            RpConstructionManager.Value = manager;
        }
    }
}
