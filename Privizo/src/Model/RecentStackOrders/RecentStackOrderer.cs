/*
 * Orders source items by their usage history. Each source item is matched to history entries
 * through a value key, each pair becomes a result, and the results are sorted by the subclass's
 * comparer; the base class also exposes clearing and size limits of the history queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;

namespace Privizo.Model.RecentStackOrders {
	public abstract class RecentStackOrderer<TResult, TSource> where TResult : class where TSource : class {
		private Lazy<RecentStackedItemQueue> RecentStackedItemsLazy { get; }
		protected RecentStackedItemQueue RecentStackedItems => this.RecentStackedItemsLazy.Value;

		protected abstract IComparer<TResult> OrderComparer { get; }

		public abstract void AddRecent(IBaseStack baseStack);
		public abstract IEnumerable<RecentStackedItem> GetRecentStackedItems();
		public abstract IEnumerable<TResult> GetOrderedItems(IEnumerable<TSource> sourceItems, bool isTopRecentStack = true);

		protected abstract RecentStackedItemQueue CreateRecentStackedItemQueue();

		protected RecentStackOrderer() {
			// Lazy puts off the virtual factory call until first use, so it runs after the derived
			// constructor has set its fields, not inside this base constructor.
			this.RecentStackedItemsLazy = new Lazy<RecentStackedItemQueue>(this.CreateRecentStackedItemQueue);
		}

		/// <summary>
		/// The history is fetched at call time, but the join and sort run only on enumeration.
		/// Every outer item appears once, with an empty group if nothing matches, and the stable
		/// OrderBy keeps source order on ties.
		/// </summary>
		protected IEnumerable<TResult> GetOrderedItemsCommon(IEnumerable<TSource> outer, Func<TSource, RecentStackOrderer<TResult, TSource>.RecentItemJoinKey> outerKeySelector, Func<RecentStackedItem, RecentStackOrderer<TResult, TSource>.RecentItemJoinKey> innerKeySelector, Func<TSource, IEnumerable<RecentStackedItem>, TResult> resultSelector) {
			return outer
				.GroupJoin(
					this.GetRecentStackedItems(),
					source => outerKeySelector(source),
					recent => innerKeySelector(recent),
					(source, recents) => resultSelector(source, recents)
				)
				.OrderBy(a => a, this.OrderComparer);
		}

		public void RemoveAllRecentItems() {
			this.RecentStackedItems.RemoveAll();
		}

		public void SetMaxItems(int value) {
			this.RecentStackedItems.MaxItems = value;
		}
		public int GetMaxItems() {
			return this.RecentStackedItems.MaxItems;
		}
		public int GetRangeMin() {
			return this.RecentStackedItems.RangeMin;
		}
		public int GetRangeMax() {
			return this.RecentStackedItems.RangeMax;
		}

		protected record RecentItemJoinKey {
			public string Code { get; }
			public string DisplayCode { get; }
			public KeywordComplementItemKindType Kind { get; }

			public RecentItemJoinKey(string code, string displayCode, KeywordComplementItemKindType kind) {
				this.Code = code;
				// Keys compare by value on all three properties, so a null display code becomes
				// empty and matches an empty one.
				this.DisplayCode = displayCode ?? String.Empty;
				this.Kind = kind;
			}
		}
	}
}
