using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using Microsoft.Practices.Unity;
using NLog;
using Prism.Regions;
using Privizo.Pages.Start.ViewModel;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBFiles;
using Privizo.Updater;
using Privizo.WebApi;
using Privizo.WebClient;
using Reactive.Bindings;
using Xunit;

namespace Privizo.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// The key store as it stands after the program's first start (Entity Framework creates
        /// its table only once per process, and each test starts from an empty folder).
        /// </summary>
        static void ResetKeyStore(string insert = "")
        {
            TestFolder.Reset();
            TestFolder.Execute(Path.Combine(SQLiteConfiguration.InitialUserDirectory, "ProductKey.sqlite"),
                "CREATE TABLE M_ProductKeys (ProductKey TEXT, LicenseKind INTEGER, PRIMARY KEY (ProductKey));" + insert);
        }

        [SQLiteFact]
        public void ALicenceActivationIsRefusedByTheLicenceServerAndNothingIsStored()
        {
            ResetKeyStore();
            ReactivePropertyScheduler.SetDefault(ImmediateScheduler.Instance);
            // The licence server stand-in at WebApi:RootUrl of the tests' settings.
            using (var server = new WebApiServer(5090, "Server=127.0.0.1", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())))
            {
                server.Start();
                var container = new UnityContainer();
                container.RegisterType<ILogger>(new InjectionFactory(x => LogManager.GetLogger("logfile")));
                container.RegisterType<LicenseManager>(new ContainerControlledLifetimeManager());
                var activation = container.Resolve<LicenseActivationViewModel>();

                // A pasted key spreads over the five boxes.
                activation.ProductKeyParts1.Value = "ABCDE-FGHIJ-KLMNO-PQRST-UVWXY";
                Assert.Equal("UVWXY", activation.ProductKeyParts5.Value);
                activation.ActivateCommand.ExecuteAsync().Wait();

                Assert.Equal("This licence server stand-in activates no licence.", activation.RpErrorMessage.Value);
                Assert.Equal("", activation.RpMessage.Value);
                using (var db = new ProductKeyDBContext())
                {
                    Assert.Empty(db.ProductKeys.ToList());
                }
            }
        }

        [SQLiteFact]
        public void AStoredLicenceIsCheckedAgainstTheLicenceServerAndComesBackInvalid()
        {
            ResetKeyStore("INSERT INTO M_ProductKeys VALUES ('ABCDE-FGHIJ-KLMNO-PQRST-UVWXY', 0);");
            using (var server = new WebApiServer(5090, "Server=127.0.0.1", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())))
            {
                server.Start();
                var container = new UnityContainer();
                container.RegisterType<ILogger>(new InjectionFactory(x => LogManager.GetLogger("logfile")));
                var licenses = container.Resolve<LicenseManager>();

                licenses.LoadLicense().Wait();

                var licence = Assert.Single(licenses.SystemLicenses);
                Assert.Equal(Privizo.Types.LicenseStatus.Invalid, licence.LicenseStatus);
                Assert.False(licenses.HasValidSystemLicense);
            }
        }

        /// <summary>
        /// The start as the main window opens it (InitializeView's view model, made by the
        /// container) with a stored key that the licence server stand-in refuses and no temporary
        /// licence: the next screen is the licence list, and no validity, auto-download setting,
        /// data refresh or start screen follows.
        /// </summary>
        [SQLiteFact]
        public void WithoutAValidLicenceTheStartGoesToTheLicenceListAndNoFurther()
        {
            ResetKeyStore("INSERT INTO M_ProductKeys VALUES ('ABCDE-FGHIJ-KLMNO-PQRST-UVWXY', 0);");
            ReactivePropertyScheduler.SetDefault(ImmediateScheduler.Instance);
            using (var server = new WebApiServer(5090, "Server=127.0.0.1", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())))
            {
                server.Start();
                var container = new UnityContainer();
                container.RegisterType<ILogger>(new InjectionFactory(x => LogManager.GetLogger("logfile")));
                container.RegisterType<LicenseManager>(new ContainerControlledLifetimeManager());
                container.RegisterInstance(new WebClientFactory());
                container.RegisterInstance(new UpdaterConfiguration { DatabaseRootDirectory = SQLiteConfiguration.InitialDirectory });
                var regions = new RecordingRegionManager();
                container.RegisterInstance<IRegionManager>(regions);
                var licenses = container.Resolve<LicenseManager>();

                var start = container.Resolve<InitializeViewModel>();
                // Its constructor starts the run; once that has checked the licences, the retry
                // button runs it again, to its end.
                Assert.True(SpinWait.SpinUntil(() => licenses.SystemLicenses != null, 30000));
                var failure = Assert.ThrowsAny<Exception>(() => start.RcInitialize.ExecuteAsync().Wait());

                // NavigateLicense opens the licence list on the UI thread of System.Windows.Application,
                // which Mono lacks: the run ends on that call (the update, which also closes the
                // client through it, is skipped: no updater beside the tests).
                Assert.Contains("System.Windows.Application", failure.GetBaseException().Message);
                Assert.Empty(regions.Navigations);
                Assert.Equal(string.Empty, App.RpValidPeriod.Value);
                Assert.False(File.Exists(AutoDownloadSettingDBFile.DatabaseFilePath));
                Assert.Empty(App.UpdateRequiredDatas);
            }
        }

        class RecordingRegionManager : IRegionManager
        {
            public List<string> Navigations { get; } = new List<string>();

            public IRegionCollection Regions => null;

            public void RequestNavigate(string regionName, string source) => Navigations.Add(source);

            public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters) => Navigations.Add(source);
        }
    }
}
