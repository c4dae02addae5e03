// Stand-in for Prism.Wpf's Prism.Regions.RegionManager (Prism is not served here): the regions by
// name, navigation to a view by name (with query parameters) reaching INavigationAware and honouring
// IRegionMemberLifetime/RegionMemberLifetime, and the attached properties that make a ContentControl
// a region host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.ServiceLocation;
using Prism.Common;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager),
                new PropertyMetadata(null, OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager),
                new PropertyMetadata(null));

        /// <summary>Region hosts whose region is not created yet (no region manager found so far).</summary>
        private static readonly List<WeakReference<DependencyObject>> pendingHosts = new List<WeakReference<DependencyObject>>();

        private readonly IServiceLocator serviceLocator;
        private readonly IRegionBehaviorFactory behaviorFactory;

        public RegionManager()
            : this(null, null)
        {
        }

        /// <summary>Views are created by name through the service locator; each new region gets the factory's behaviours.</summary>
        public RegionManager(IServiceLocator serviceLocator, IRegionBehaviorFactory behaviorFactory)
        {
            this.serviceLocator = serviceLocator;
            this.behaviorFactory = behaviorFactory;
        }

        public IRegionCollection Regions { get; } = new RegionCollection();

        public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

        public static IRegionManager GetRegionManager(DependencyObject obj) => (IRegionManager)obj.GetValue(RegionManagerProperty);

        public static void SetRegionManager(DependencyObject obj, IRegionManager value) => obj.SetValue(RegionManagerProperty, value);

        /// <summary>Creates the regions of the hosts named so far whose region manager can now be found.</summary>
        public static void UpdateRegions()
        {
            foreach (var reference in pendingHosts.ToArray())
            {
                if (!reference.TryGetTarget(out var host) || TryCreateRegion(host))
                {
                    pendingHosts.Remove(reference);
                }
            }
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }
            if (!TryCreateRegion(d))
            {
                pendingHosts.Add(new WeakReference<DependencyObject>(d));
                if (d is FrameworkElement element)
                {
                    element.Loaded += (s, a) => UpdateRegions();
                }
            }
        }

        /// <summary>
        /// The host's own region manager, else the nearest one up its logical or visual tree. Only a
        /// ContentControl can host a region: its Content shows the active view.
        /// </summary>
        private static bool TryCreateRegion(DependencyObject host)
        {
            IRegionManager manager = null;
            for (var node = host; node != null && manager == null; node = LogicalTreeHelper.GetParent(node) ?? (node is Visual ? VisualTreeHelper.GetParent(node) : null))
            {
                manager = GetRegionManager(node);
            }
            if (manager == null)
            {
                return false;
            }
            if (!(host is ContentControl contentControl))
            {
                throw new InvalidOperationException($"Only a ContentControl can host a region; {host.GetType()} can't.");
            }
            var name = GetRegionName(host);
            if (manager.Regions.ContainsRegionWithName(name))
            {
                return true;
            }
            var region = new Region(name);
            ((System.Collections.Specialized.INotifyCollectionChanged)region.ActiveViews).CollectionChanged +=
                (s, e) => contentControl.Content = region.ActiveViews.FirstOrDefault();
            if (manager is RegionManager regionManager && regionManager.behaviorFactory != null)
            {
                foreach (var key in regionManager.behaviorFactory)
                {
                    var behavior = regionManager.behaviorFactory.CreateFromKey(key);
                    behavior.Region = region;
                    behavior.Attach();
                }
            }
            manager.Regions.Add(region);
            return true;
        }

        public void RequestNavigate(string regionName, string source)
        {
            RequestNavigate(regionName, source, null);
        }

        /// <summary>
        /// Navigates the region to the view named by source ("ViewName" or "ViewName?key=value&amp;...").
        /// The active view and its view model hear OnNavigatedFrom; an existing view of that name whose
        /// INavigationAware parts accept IsNavigationTarget is reused, else the view is created by name
        /// and added; it becomes active; views left behind that are not to be kept alive leave the
        /// region; then the view and its view model hear OnNavigatedTo. A region that does not exist
        /// is not navigated.
        /// </summary>
        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            if (!Regions.ContainsRegionWithName(regionName))
            {
                return;
            }
            var region = Regions[regionName];
            var queryStart = source.IndexOf('?');
            var viewName = queryStart < 0 ? source : source.Substring(0, queryStart);
            var parameters = new NavigationParameters();
            if (queryStart >= 0)
            {
                foreach (var pair in source.Substring(queryStart + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var equals = pair.IndexOf('=');
                    var key = equals < 0 ? pair : pair.Substring(0, equals);
                    var value = equals < 0 ? "" : pair.Substring(equals + 1);
                    parameters.Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
                }
            }
            foreach (var parameter in navigationParameters ?? Enumerable.Empty<KeyValuePair<string, object>>())
            {
                parameters.Add(parameter.Key, parameter.Value);
            }
            var context = new NavigationContext(parameters);

            var previousViews = region.ActiveViews.ToArray();
            foreach (var previous in previousViews)
            {
                MvvmHelpers.ViewAndViewModelAction<INavigationAware>(previous, x => x.OnNavigatedFrom(context));
            }

            var view = region.Views.FirstOrDefault(x => (x.GetType().Name == viewName || x.GetType().FullName == viewName) && IsNavigationTarget(x, context))
                ?? CreateView(viewName);
            region.Add(view);
            region.Activate(view);
            foreach (var previous in previousViews.Where(x => x != view && !KeepAlive(x)))
            {
                region.Remove(previous);
            }
            MvvmHelpers.ViewAndViewModelAction<INavigationAware>(view, x => x.OnNavigatedTo(context));
        }

        private object CreateView(string viewName)
        {
            if (serviceLocator == null)
            {
                throw new InvalidOperationException($"This region manager has no service locator to create view '{viewName}'.");
            }
            var view = serviceLocator.GetInstance<object>(viewName);
            if (view == null || view.GetType() == typeof(object))
            {
                throw new InvalidOperationException($"No view is registered under the name '{viewName}'.");
            }
            return view;
        }

        private static bool IsNavigationTarget(object view, NavigationContext context)
        {
            if (view is INavigationAware viewAware && !viewAware.IsNavigationTarget(context))
            {
                return false;
            }
            return !(view is FrameworkElement element && element.DataContext is INavigationAware modelAware) || modelAware.IsNavigationTarget(context);
        }

        /// <summary>The first answer of: the view's IRegionMemberLifetime, its RegionMemberLifetime attribute, the same two on its DataContext; else true.</summary>
        private static bool KeepAlive(object view)
        {
            var dataContext = (view as FrameworkElement)?.DataContext;
            foreach (var candidate in new[] { view, dataContext })
            {
                if (candidate is IRegionMemberLifetime lifetime)
                {
                    return lifetime.KeepAlive;
                }
                var attribute = candidate?.GetType().GetCustomAttributes(typeof(RegionMemberLifetimeAttribute), true)
                    .Cast<RegionMemberLifetimeAttribute>().FirstOrDefault();
                if (attribute != null)
                {
                    return attribute.KeepAlive;
                }
            }
            return true;
        }

        private class RegionCollection : IRegionCollection
        {
            private readonly List<IRegion> regions = new List<IRegion>();

            public IRegion this[string regionName] =>
                regions.FirstOrDefault(x => x.Name == regionName) ?? throw new KeyNotFoundException($"No region named '{regionName}'.");

            public void Add(IRegion region)
            {
                if (ContainsRegionWithName(region.Name))
                {
                    throw new ArgumentException($"A region named '{region.Name}' is already registered.", nameof(region));
                }
                regions.Add(region);
            }

            public bool Remove(string regionName) => regions.RemoveAll(x => x.Name == regionName) > 0;

            public bool ContainsRegionWithName(string regionName) => regions.Any(x => x.Name == regionName);

            public IEnumerator<IRegion> GetEnumerator() => regions.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
