// Stand-in for Prism.Wpf's regions (Prism is not served here): a named place that holds views, one
// of them active at a time, and the behaviours attached to each region when it is created.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }

        /// <summary>Every view of the region; also an INotifyCollectionChanged.</summary>
        IEnumerable<object> Views { get; }

        /// <summary>The active view (a region shows one at a time); also an INotifyCollectionChanged.</summary>
        IEnumerable<object> ActiveViews { get; }

        void Add(object view);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);
    }

    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();

        public Region(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Views = new ReadOnlyObservableCollection<object>(views);
            ActiveViews = new ReadOnlyObservableCollection<object>(activeViews);
        }

        public string Name { get; }

        public IEnumerable<object> Views { get; }

        public IEnumerable<object> ActiveViews { get; }

        public void Add(object view)
        {
            if (!views.Contains(view))
            {
                views.Add(view);
            }
        }

        public void Remove(object view)
        {
            Deactivate(view);
            views.Remove(view);
        }

        /// <summary>Makes the view (which must be in the region) the active one, deactivating the others.</summary>
        public void Activate(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException($"The view is not in region '{Name}'.", nameof(view));
            }
            foreach (var other in activeViews.Where(x => x != view).ToArray())
            {
                activeViews.Remove(other);
            }
            if (!activeViews.Contains(view))
            {
                activeViews.Add(view);
            }
        }

        public void Deactivate(object view)
        {
            activeViews.Remove(view);
        }
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool Remove(string regionName);

        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        IRegionBehavior CreateFromKey(string key);
    }

    /// <summary>Behaviour types by key; a new behaviour of each is attached to every region created.</summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
            {
                throw new ArgumentException($"{behaviorType} is not an IRegionBehavior.", nameof(behaviorType));
            }
            if (!types.ContainsKey(behaviorKey))
            {
                types.Add(behaviorKey, behaviorType);
            }
        }

        public IRegionBehavior CreateFromKey(string key) => (IRegionBehavior)Activator.CreateInstance(types[key], true);

        public IEnumerator<string> GetEnumerator() => types.Keys.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
