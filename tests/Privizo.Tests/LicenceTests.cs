using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using Microsoft.Practices.Unity;
using NLog;
using Privizo.Pages.Start.ViewModel;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.Configurations;
using Privizo.WebApi;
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
    }
}
