// Stand-in for Prism's Prism.Unity.UnityBootstrapper (Prism is not served here): starts a WPF
// program on the Unity 3.5 container. Run creates the container, calls ConfigureContainer (the base
// registers the region manager, the region behaviour factory and the service locator as
// singletons), points ServiceLocator.Current at the container, calls ConfigureDefaultRegionBehaviors,
// then CreateShell, gives the shell the region manager, and calls InitializeShell.
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Prism.Regions;

namespace Prism.Unity
{
    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; protected set; }

        public DependencyObject Shell { get; protected set; }

        public void Run()
        {
            Container = new UnityContainer();
            ConfigureContainer();
            var serviceLocator = Container.Resolve<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
            ConfigureDefaultRegionBehaviors();
            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                InitializeShell();
            }
        }

        protected virtual void ConfigureContainer()
        {
            Container.RegisterType<IServiceLocator, UnityServiceLocatorAdapter>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IRegionBehaviorFactory, RegionBehaviorFactory>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
        }

        /// <summary>Returns the container's behaviour factory; every region created afterwards gets its behaviours.</summary>
        protected virtual IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            return Container.Resolve<IRegionBehaviorFactory>();
        }

        protected abstract DependencyObject CreateShell();

        /// <summary>Creates the regions named in the shell now that its view model may be wired.</summary>
        protected virtual void InitializeShell()
        {
            RegionManager.UpdateRegions();
        }
    }
}
