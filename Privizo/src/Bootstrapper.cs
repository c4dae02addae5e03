/*
 * Sets up the client on Prism's Unity bootstrapper: it builds the main window as the shell, fills
 * the container with shared services and screens, and maps each screen to its view model. During
 * startup the base class calls ConfigureContainer first, then ConfigureDefaultRegionBehaviors,
 * then CreateShell and InitializeShell. Every region also gets a behaviour that disposes removed
 * screens and their view models.
 */
using Privizo.View;
using Prism.Mvvm;
using Prism.Modularity;
using Prism.Regions;
using Prism.Common;
using System.Windows;
using Microsoft.Practices.Unity;
using Prism.Unity;
using System.Linq;
using Privizo.Function.StackSetting.View;
using Privizo.Function.StackSetting.ViewModel;
using Privizo.Panels.SimulationPanel.View;
using System.Collections.Generic;
using System.Windows.Controls;
using Privizo.Pages.Start.ViewModel;
using Privizo.WebClient;
using System;
using Privizo.Pages.Start.View;
using NLog;
using Privizo.ViewModel;
using Privizo.Pages.ExpenseDetails.View;
using Privizo.Pages.ExpenseDetails.ViewModel;
using Privizo.Panels.ExpenseKindSettingPanel.View;
using Privizo.Panels.ExpenseKindSettingPanel.ViewModel;
using Privizo.Panels.SimulationPanel.ViewModel;
using Privizo.Function.DataCollect.Views;
using Privizo.Function.DataCollect.ViewModels;
using Privizo.Panels.StackSearchPanel.View;
using Privizo.Panels.StackSearchPanel.ViewModel;
using Privizo.Pages.ReportExpenseDetails.View;
using Privizo.Pages.ReportExpenseDetails.ViewModel;
using Privizo.Function.DataDownload.View;
using Privizo.Function.DataDownload.ViewModel;
using Privizo.Function.OldDataDownload.View;
using Privizo.Function.OldDataDownload.ViewModel;
using Privizo.Function.AutoDownloadSetting.ViewModel;
using Privizo.Function.AutoDownloadSetting.View;

namespace Privizo
{
    internal class Bootstrapper : Prism.Unity.UnityBootstrapper
    {
        /// <summary>
        /// The shell comes from Unity, so MainWindow's constructor dependencies are injected.
        /// </summary>
        protected override DependencyObject CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        protected override void InitializeShell()
        {
            // Enabled before the base call, so MainWindowViewModel is attached when the shell is
            // set up as a region host.
            ViewModelLocator.SetAutoWireViewModel(Shell, true);
            base.InitializeShell();
            Application.Current.MainWindow = (Window)Shell;
        }

        /// <summary>
        /// The base call must run first so that Prism's own services are registered before these
        /// entries.
        /// </summary>
        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();

            // Each call returns a new manager because one lifetime manager can't serve two
            // registrations; each type that gets one becomes a container-wide singleton.
            Func<LifetimeManager> lifeTimeFunc = () => new ContainerControlledLifetimeManager();

            // Register Logger
            Container.RegisterType<ILogger>(new InjectionFactory(x => LogManager.GetLogger("logfile")));

            Container.RegisterType<LicenseManager>(lifeTimeFunc() //
                ); // Usually you want a singleton instance, so registered with either an instance directly + singleton or container lifetime manager

            Container.RegisterType<TemporaryLicenseManager>(lifeTimeFunc() //
                ); // Usually you want a singleton instance, so registered with either an instance directly + singleton or container lifetime manager

            // The parameterless constructor (root URL from WebApi:RootUrl); Unity would otherwise take the longest one.
            Container.RegisterType<WebClientFactory>(lifeTimeFunc(), new InjectionConstructor());

            // Runs before the view model factory is set, so the screens can already be resolved by
            // name for region navigation.
            RegistUsercontrols(".View");

            // View models are built by Unity, so their constructor parameters are filled from the
            // registrations above.
            ViewModelLocationProvider.SetDefaultViewModelFactory((t) =>
            {
                return Container.Resolve(t);
            });

            // As a singleton, every StackSearchPanelView shares one view model and its state.
            Container.RegisterType<StackSearchPanelViewModel>(lifeTimeFunc() //
                ); // Usually you want a singleton instance, so registered with either an instance directly + singleton or container lifetime manager


            // Explicit mappings take priority over Prism's naming convention for finding a view's
            // view model.
            ViewModelLocationProvider.Register<InitializeView, InitializeViewModel>();
            ViewModelLocationProvider.Register<StartView, StartViewModel>();
            ViewModelLocationProvider.Register<LicenseListView, LicenseListViewModel>();
            ViewModelLocationProvider.Register<MainWindow, MainWindowViewModel>();
            ViewModelLocationProvider.Register<ExpenseDetailsView, ExpenseDetailsViewModel>();
            ViewModelLocationProvider.Register<ExpenseKindSettingPanelView, ExpenseKindSettingPanelViewModel>();
            ViewModelLocationProvider.Register<StackSettingView, StackSettingViewModel>();
            ViewModelLocationProvider.Register<SimulationPanelView, SimulationPanelViewModel>();
            ViewModelLocationProvider.Register<FileUploadView, FileUploadViewModel>();
            ViewModelLocationProvider.Register<StackSearchPanelView, StackSearchPanelViewModel>();
            ViewModelLocationProvider.Register<ReportExpenseDetailsView, ReportExpenseDetailsViewModel>();
            ViewModelLocationProvider.Register<DataDownloadView, DataDownloadViewModel>();
            ViewModelLocationProvider.Register<OldDataDownloadView, OldDataDownloadViewModel>();
            ViewModelLocationProvider.Register<AutoDownloadSettingView, AutoDownloadSettingViewModel>();
        }

        /// <summary>
        /// For example, with ".View", Privizo.Pages.Start.View.StartView is registered under the name
        /// "StartView", so navigating to "StartView" resolves it. A namespace ending in ".Views"
        /// doesn't match. The arguments skip system, Unity and dynamic assemblies and pass over
        /// types that fail to load.
        /// </summary>
        private void RegistUsercontrols(string path)
        {
            Container.RegisterTypes( //Automatically register all usercontroll classes
                 AllClasses.FromLoadedAssemblies(false, false, false, true)
                 .Where(t => t.Namespace.EndsWith(path) && t.IsSubclassOf(typeof(UserControl))), //filter for certain classes
                 (cType) => new[] { typeof(object) },
                 WithName.TypeName);
        }

        /// <summary>
        /// AddIfMissing matches on the key, so the behaviour is added only once. It is then
        /// attached to every region.
        /// </summary>
        protected override IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            var behaviorFactory = base.ConfigureDefaultRegionBehaviors();

            behaviorFactory.AddIfMissing(typeof(DisposeBehavior).Name, typeof(DisposeBehavior));

            return behaviorFactory;
        }

        /// <summary>
        /// Prism sets Region before calling Attach, and Attach relies on that.
        /// </summary>
        private class DisposeBehavior : IRegionBehavior
        {
            public IRegion Region { get; set; }

            public void Attach()
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)this.Region.Views).CollectionChanged += this.Views_CollectionChanged;
            }

            /// <summary>
            /// Only Remove is handled. Views that leave by Replace or Reset are not disposed here.
            /// </summary>
            private void Views_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                {
                    Action<IDisposable> disposeAction = (d) => d.Dispose();
                    foreach (var view in e.OldItems)
                    {
                        // Dispose is called on the view if it is IDisposable, and on its
                        // DataContext if that is IDisposable.
                        MvvmHelpers.ViewAndViewModelAction<IDisposable>(view, disposeAction);
                    }
                }
            }
        }
    }
}
