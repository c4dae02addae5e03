// Stand-in for System.Windows.Interactivity (the library is not served here): the attached
// Interaction.Triggers and Interaction.Behaviors collections, the collections that attach their
// items to the element, and the attach/detach contract their items share.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    public static class Interaction
    {
        /// <summary>
        /// The library attaches a collection in a change callback of these properties, but here
        /// they have none, so only GetTriggers and GetBehaviors attach one; a collection set on the
        /// property directly stays unattached.
        /// </summary>
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>The element's triggers, created and attached to it on first use.</summary>
        public static TriggerCollection GetTriggers(DependencyObject obj) => GetCollection(obj, TriggersProperty, () => new TriggerCollection());

        /// <summary>The element's behaviours, created and attached to it on first use.</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj) => GetCollection(obj, BehaviorsProperty, () => new BehaviorCollection());

        private static T GetCollection<T>(DependencyObject obj, DependencyProperty property, Func<T> create)
            where T : class, IAttachedObject
        {
            if (!(obj.GetValue(property) is T collection))
            {
                collection = create();
                obj.SetValue(property, collection);
                collection.Attach(obj);
            }
            return collection;
        }
    }

    /// <summary>A collection whose items are attached to the collection's element, also when added later.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        protected AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            // Attaching again to the same element throws here too, while the library throws only
            // for a different element.
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The collection is already attached to an element.");
            }
            AssociatedObject = dependencyObject;
            foreach (var item in this)
            {
                item.Attach(dependencyObject);
            }
        }

        public void Detach()
        {
            foreach (var item in this)
            {
                item.Detach();
            }
            AssociatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }
            // Clear raises a Reset that carries no old items, so cleared items stay attached here,
            // whereas the library detaches them from a copy it keeps.
            foreach (T item in e.OldItems ?? Array.Empty<T>())
            {
                item.Detach();
            }
            foreach (T item in e.NewItems ?? Array.Empty<T>())
            {
                item.Attach(AssociatedObject);
            }
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    /// <summary>The attach/detach part shared by triggers, actions and behaviours.</summary>
    public abstract class AttachedObjectBase : Animatable, IAttachedObject
    {
        private readonly Type associatedType;

        protected AttachedObjectBase(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        public DependencyObject AssociatedObject { get; private set; }

        public virtual void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"{GetType()} can't be attached to {dependencyObject.GetType()}; it needs a {associatedType}.");
            }
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public virtual void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }
}
