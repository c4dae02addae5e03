/*
 * Merges the price-table and unit-price usage histories into one view and orders unknown-list
 * stacks by it. New history is routed to the matching wrapped orderer, reading concatenates both,
 * and ordering joins each stack to the combined history and sorts newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.Popup.UnknownList.Model;
using Privizo.Model.RecentStackOrders;
using Privizo.Types;

namespace Privizo.Model.RecentStackOrders {
	public sealed class UnknownRecentStackOrderer : RecentStackOrderer<UnknownListItemAdapter, IStack> {
		private PriceTableRecentStackOrderer PriceTableRecentStackOrderer { get; }
		private BasicUnitPriceRecentStackOrderer BasicUnitPriceRecentStackOrderer { get; }

		protected override IComparer<UnknownListItemAdapter> OrderComparer { get; } = new UnknownComparer();

		private class UnknownComparer : IComparer<UnknownListItemAdapter> {
			public int Compare(UnknownListItemAdapter x, UnknownListItemAdapter y) {
				// Newest first: an item used at 10:00 against one used at 09:00 gets -1 and comes
				// first; equal times give 0.
				if (x.LatestStackedDateTime != y.LatestStackedDateTime) {
					return x.LatestStackedDateTime > y.LatestStackedDateTime ? -1 : 1;
				}
				return 0;
			}
		}

		public UnknownRecentStackOrderer(PriceTableRecentStackOrderer priceTableRecentStackOrderer, BasicUnitPriceRecentStackOrderer basicUnitPriceRecentStackOrderer) {
			this.PriceTableRecentStackOrderer = priceTableRecentStackOrderer ?? throw new ArgumentNullException();
			this.BasicUnitPriceRecentStackOrderer = basicUnitPriceRecentStackOrderer ?? throw new ArgumentNullException();
		}

		/// <summary>
		/// Stacks that are neither price-table nor basic or system unit-price stacks are not
		/// recorded.
		/// </summary>
		public override void AddRecent(IBaseStack baseStack) {
			if (baseStack is IPriceTableStack) {
				this.PriceTableRecentStackOrderer.AddRecent(baseStack);

			} else if (baseStack is IBasicUnitPriceStack || baseStack is ISystemUnitPriceStack) {
				this.BasicUnitPriceRecentStackOrderer.AddRecent(baseStack);
			}
		}

		/// <summary>
		/// The array is a snapshot taken at call time; price-table entries come first, so
		/// FirstOrDefault prefers them when both histories hold the same key.
		/// </summary>
		public override IEnumerable<RecentStackedItem> GetRecentStackedItems() {
			var list = new List<RecentStackedItem>();

			list.AddRange(this.PriceTableRecentStackOrderer.GetRecentStackedItems());
			list.AddRange(this.BasicUnitPriceRecentStackOrderer.GetRecentStackedItems());

			return list.ToArray();
		}

		public override IEnumerable<UnknownListItemAdapter> GetOrderedItems(IEnumerable<IStack> sourceItems, bool isTopRecentStack = true) {
			if (sourceItems == null) {
				throw new ArgumentNullException();
			}

			return this.GetOrderedItemsCommon(
				sourceItems,
				OuterKeySelector,
				recent => new RecentItemJoinKey(recent.Code, recent.DisplayCode, recent.Kind),
				(source, recents) => new UnknownListItemAdapter(source, isTopRecentStack ? recents.FirstOrDefault()?.LatestStackedDateTime : null));

			// A stack picks up a date only when this key equals the key built from a history
			// entry.
			RecentItemJoinKey OuterKeySelector(IStack stack) {
				var temporary = new RecentItemTemporary(stack);
				return new RecentItemJoinKey(temporary.Code, temporary.DisplayCode, temporary.Kind);
			}
		}

		/// <summary>
		/// The history lives in the wrapped orderers, so base members that read RecentStackedItems,
		/// such as clearing or max items, throw here.
		/// </summary>
		protected override RecentStackedItemQueue CreateRecentStackedItemQueue() {
			throw new NotSupportedException();
		}
	}
}
