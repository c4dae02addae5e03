// Stand-in for Prism.Wpf's navigation types in Prism.Regions (Prism is not served here): the
// parameters and context handed to INavigationAware views and view models, and the lifetime
// marks that say whether a view stays in its region once navigation leaves it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Regions
{
    public interface INavigationAware
    {
        /// <summary>Whether this existing view (or view model) takes the navigation instead of a new view.</summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationContext
    {
        public NavigationContext(NavigationParameters parameters)
        {
            Parameters = parameters ?? new NavigationParameters();
        }

        public NavigationParameters Parameters { get; }
    }

    /// <summary>Ordered key/value pairs; the indexer gives null for a key that is not there.</summary>
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public object this[string key] => entries.FirstOrDefault(x => x.Key == key).Value;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IRegionMemberLifetime
    {
        /// <summary>False: the view leaves its region when it is deactivated by navigation.</summary>
        bool KeepAlive { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class RegionMemberLifetimeAttribute : Attribute
    {
        public bool KeepAlive { get; set; } = true;
    }
}
