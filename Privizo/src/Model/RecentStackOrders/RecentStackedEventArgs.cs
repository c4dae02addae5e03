/*
 * Describes one change to a recent-stack queue: the item added, which is null when items were only
 * removed, and the items removed, never null because a null list becomes empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Model.RecentStackOrders
{
    public class RecentStackedEventArgs : EventArgs
    {
        public RecentStackedItem AddedItem { get; }
        public IEnumerable<RecentStackedItem> RemovedItems { get; }

        public RecentStackedEventArgs(RecentStackedItem addedItem, IEnumerable<RecentStackedItem> removedItems)
        {
            AddedItem = addedItem;
            RemovedItems = removedItems ?? Enumerable.Empty<RecentStackedItem>();
        }
    }
}
