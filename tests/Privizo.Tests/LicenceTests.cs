using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using Microsoft.Practices.Unity;
using NLog;
using Privizo.Pages.Start.ViewModel;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.WebApi;
using Reactive.Bindings;
using Xunit;

namespace Privizo.Tests
{
    public class LicenceTests
    {
        [SQLiteFact]
        public void ALicenceActivationIsRefusedByTheLicenceServerAndNothingIsStored()
        {
            TestFolder.Reset();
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
    }
}
