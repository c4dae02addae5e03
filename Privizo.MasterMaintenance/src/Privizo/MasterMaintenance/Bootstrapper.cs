/*
 * Prism Unity bootstrapper. It registers every loaded class whose namespace ends in .Views as
 * object under its type name, so region navigation by a view name such as "MainMenuView" can
 * resolve it. It makes view models come from the container and registers a ConnectionFactory built
 * from the configured MariaDB connection string. CreateShell resolves the Shell from the
 * container, and InitializeShell enables automatic view model wiring on it before showing it.
 */
using Microsoft.Practices.Unity;
using Prism.Mvvm;
using Prism.Unity;
using Privizo.MariaDB;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.Views;
using System.Linq;
using System.Windows;

namespace Privizo.MasterMaintenance
{
    class Bootstrapper : UnityBootstrapper
    {
        protected override DependencyObject CreateShell()
        {
            return Container.Resolve<Shell>();
        }

        protected override void InitializeShell()
        {
            ViewModelLocator.SetAutoWireViewModel(Shell, true);
            ((Shell)Shell).Show();
        }

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();

            Container.RegisterTypes(
                AllClasses.FromLoadedAssemblies(
                    includeSystemAssemblies: false,
                    includeUnityAssemblies: false,
                    includeDynamicAssemblies: false,
                    skipOnError: true)
                    // Views名前空間にあるクラスが対象
                    .Where((type) => type.Namespace?.EndsWith(".Views") == true),
                (_) => new[] { typeof(object) },
                WithName.TypeName);

            ViewModelLocationProvider.SetDefaultViewModelFactory((t) => Container.Resolve(t));

            // 接続文字列のファクトリ
            Container.RegisterType<IConnectionFactory, ConnectionFactory>(new InjectionFactory(c => new ConnectionFactory(MariaDBConfiguration.GetInstance().ConnectionString)));
        }
    }
}
