/*
 * Relays unit-price summary changes through one shared instance: callers use a Raise method, and
 * every subscriber to the matching event runs synchronously on the caller's thread, with the
 * notifier as sender. Only the subscriber lists are kept, so a handler added after a raise never
 * sees that raise.
 */
using System;

using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Model.Notifiers.Singletons
{
	public sealed class BasicUnitPriceAggregateNotifierSingleton
    {
        //singleton
        static readonly Lazy<BasicUnitPriceAggregateNotifierSingleton> _instance = new Lazy<BasicUnitPriceAggregateNotifierSingleton>(() => new BasicUnitPriceAggregateNotifierSingleton());
        /// <summary>
        /// The Lazy is built with only a factory, so the instance is created once, thread-safely,
        /// on first access.
        /// </summary>
        public static BasicUnitPriceAggregateNotifierSingleton Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        BasicUnitPriceAggregateNotifierSingleton()
        {
        }

        public event EventHandler<BasicUnitPriceAggregateEditEventArgs> Edited;
        public event EventHandler AllRemoved;
        public event EventHandler<BasicUnitPriceAggregateAddEventArgs> CreateRequested;

        public void RaiseEdit(ItemGroupKey key)
        {
            // The null-conditional invoke makes raising with no subscribers a no-op.
            this.Edited?.Invoke(this, new BasicUnitPriceAggregateEditEventArgs(key));
        }

        public void RaiseRemoveAll()
        {
            this.AllRemoved?.Invoke(this, new EventArgs());
        }

        public void RaiseCreateRequest(IStack currentStack)
        {
            this.CreateRequested?.Invoke(this, new BasicUnitPriceAggregateAddEventArgs(currentStack));
        }
    }
}
