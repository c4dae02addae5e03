/*
 * Tracks which price tables were used recently and orders price table lists so that recently used
 * ones come first. AddRecent turns a yardstick, machine operation or construction package stack
 * into a RecentStackedItem and puts it in the queue built by CreateRecentStackedItemQueue. That
 * queue is restored from RecentStackDBManager, and its change events are passed on through
 * RecentItemChanged. GetOrderedItems gives each entity the time it was last stacked, and
 * PriceTableComparer sorts by that time. Save writes the queue's limit and items back to the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Model.DocumentRegistration;

namespace Privizo.Model.RecentStackOrders
{
    /// <summary>
    /// 代価表の近スタック表示を新しい順に整列する
    /// </summary>
    public sealed class PriceTableRecentStackOrderer : RecentStackOrderer<PriceTableListItemAdapter, PriceTableHeaderEntity>
    {
        /// <summary>
        /// Raised with this orderer as sender each time the queue reports an item added or items
        /// removed.
        /// </summary>
        public event EventHandler<RecentStackedEventArgs> RecentItemChanged;

        /// <summary>
        /// 代価表の近スタック項目を追加する
        /// </summary>
        /// <param name="baseStack"></param>
        public override void AddRecent(IBaseStack baseStack)
        {
            // A null stack is rejected before the type switch, so it never reaches the
            // NotSupportedException branch.
            if (baseStack is null)
                throw new ArgumentNullException();

            RecentStackedItem item;
            // Only these three stack kinds are accepted here, and any other stack, basic unit
            // prices included, throws. The three-argument RecentStackedItem constructor stamps
            // each new item with the current time.
            switch (baseStack)
            {
                case IYardstickStack yardStick:
                    item = new RecentStackedItem(yardStick.YardstickCode.Value, yardStick.DisplayCode.Value,
                        yardStick.GetKeywordComplementItemKind());
                    break;

                case IMachineOperationStack machineOperation:
                    item = new RecentStackedItem(machineOperation.MachineOperationCode.Value, machineOperation.DisplayCode.Value,
                        machineOperation.GetKeywordComplementItemKind());
                    break;

                case IConstructionPackageStack constructionPackage:
                    item = new RecentStackedItem(constructionPackage.ConstructionPackageCode.Value, constructionPackage.DisplayCode.Value,
                        constructionPackage.GetKeywordComplementItemKind());
                    break;

                default:
                    throw new NotSupportedException();
            }

            // The queue replaces an equal entry already in it and may drop the oldest one to make
            // room. When the limit is 0 it records nothing.
            RecentStackedItems.Enqueue(item);
        }

        /// <summary>
        /// 代価表の整列項目を取得する
        /// </summary>
        public override IEnumerable<RecentStackedItem> GetRecentStackedItems() =>
            RecentStackedItems.GetItems();

        /// <summary>
        /// 近スタックした項目を優先表示して整列する
        /// </summary>
        /// <param name="sourceItems">代価表のアイテムデータ</param>
        /// <param name="isTopRecentStack">最上位の近スタック項目かどうか</param>
        public override IEnumerable<PriceTableListItemAdapter> GetOrderedItems(
            IEnumerable<PriceTableHeaderEntity> sourceItems, bool isTopRecentStack = true)
        {
            if (sourceItems is null)
                throw new ArgumentNullException();

            //Queueでは近スタック順にしているので、近スタック日時で整列させる
            if (isTopRecentStack)
            {
                // An entity and a recent item match when the entity's PriceTableCode, DisplayCode
                // and Kind equal the item's Code, DisplayCode and Kind. The adapter takes the
                // first match's time, or null when nothing matches.
                return GetOrderedItemsCommon(sourceItems,
                    source => new RecentItemJoinKey(source.PriceTableCode, source.DisplayCode, source.Kind),
                    recent => new RecentItemJoinKey(recent.Code, recent.DisplayCode, recent.Kind),
                    (source, recents) =>
                        new PriceTableListItemAdapter(source, recents.FirstOrDefault()?.LatestStackedDateTime)
                );
            }
            else
            {
                // No recent key is produced and every adapter gets a null time, so the comparer
                // orders only by parent node and display order.
                return GetOrderedItemsCommon(sourceItems,
                    source => new RecentItemJoinKey(source.PriceTableCode, source.DisplayCode, source.Kind),
                    recent => null,
                    (source, recents) => new PriceTableListItemAdapter(source, null)
                );
            }
        }

        /// <summary>
        /// 近スタック項目を保存する
        /// </summary>
        public void Save()
        {
            using (var db = new RecentStackDBManager())
            {
                // Both the current limit and every queued item are written, and the database
                // manager replaces whatever rows were stored before.
                db.SavePriceTableRecents(RecentStackedItems.MaxItems, RecentStackedItems.GetItems());
            }
        }

        /// <summary>
        /// 近スタックの優先表示の整列子を参照する
        /// </summary>
        protected override IComparer<PriceTableListItemAdapter> OrderComparer { get; } = new PriceTableComparer();

        /// <summary>
        /// A missing stored limit, or one outside 0 to 10, leaves the new queue's limit at 0, so
        /// Enqueue ignores items until MaxItems is set.
        /// </summary>
        protected override RecentStackedItemQueue CreateRecentStackedItemQueue()
        {
            using (var db = new RecentStackDBManager())
            {
                var maxItems = db.GetPriceTableMaxItems();
                var items = db.GetPriceTableRecentStackedItems();

                var queue = new RecentStackedItemQueue();
                queue.Initialize(maxItems, items);
                // The subscription is made here so that changes from Enqueue, MaxItems and
                // RemoveAll all reach this orderer's listeners.
                queue.RecentItemChanged += RecentStackedItems_RecentItemChanged;
                return queue;
            }
        }

        private void RecentStackedItems_RecentItemChanged(object sender,  RecentStackedEventArgs e) =>
            this.RecentItemChanged?.Invoke(this, e);

        /// <summary>
        /// 代価表用の整列子
        /// </summary>
        private class PriceTableComparer : IComparer<PriceTableListItemAdapter>
        {
            /// <summary>
            /// Stacked time comes first, newest first, then parent node ascending, then display
            /// order ascending. An adapter with a null time sorts after one with a time: for x null
            /// and y 10:00, the times differ, x &gt; y is false, and the result is 1.
            /// </summary>
            public int Compare(PriceTableListItemAdapter x, PriceTableListItemAdapter y)
            {
                //近スタック日時
                if (x.LatestStackedDateTime != y.LatestStackedDateTime)
                    return x.LatestStackedDateTime > y.LatestStackedDateTime ? -1 : 1;

                //親ノード
                if (x.PriceTable.ParentNode != y.PriceTable.ParentNode)
                    return x.PriceTable.ParentNode < y.PriceTable.ParentNode ? -1 : 1;

                //表示順
                if (x.PriceTable.DisplayOrder != y.PriceTable.DisplayOrder)
                    return x.PriceTable.DisplayOrder < y.PriceTable.DisplayOrder ? -1 : 1;

                // Zero is returned only when all three keys are equal, and the order of such ties
                // is then up to the sort that uses this comparer.
                return 0;
            }
        }
    }
}
