/*
 * Keeps recent items oldest first and newest last, capped by MaxItems within 0 to 10. Enqueue
 * moves a repeated item to the end and drops the oldest one when the queue is full. Lowering
 * MaxItems and calling RemoveAll also drop items. Every change raises RecentItemChanged with the
 * added item and the removed items, but Initialize loads its items without raising an event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Model.RecentStackOrders
{
    /// <summary>
    /// 近スタックされた順を管理する
    /// </summary>
    public class RecentStackedItemQueue
    {
        /// <summary>
        /// Starts at 0, and Initialize may set it without validation errors or events.
        /// </summary>
        private int maxItems;
        private List<RecentStackedItem> Queue { get; } = new List<RecentStackedItem>();

        public event EventHandler<RecentStackedEventArgs> RecentItemChanged;

        public int MaxItems
        {
            get { return maxItems; }
            set
            {
                // A value outside 0 to 10 throws, and neither the limit nor the items change.
                if (value < RangeMin || value > RangeMax)
                    throw new ArgumentOutOfRangeException();

                var queueCount = Queue.Count();
                maxItems = value;

                //最大数を超えていた分は切り捨てる
                var removeCount = queueCount - maxItems;
                // The oldest items go first: with 8 items and a new limit of 5, removeCount is 3
                // and the first three items are dropped in one event. No event is raised when
                // nothing is dropped.
                if (removeCount > 0)
                {
                    var removedItems = Queue.Take(removeCount).ToArray();

                    foreach (var i in removedItems)
                        Queue.Remove(i);

                    RecentItemChanged?.Invoke(this, new RecentStackedEventArgs(null, removedItems));
                }
            }
        }

        /// <summary>
        /// 近スタック項目の最小値
        /// </summary>
        public int RangeMin => 0;

        /// <summary>
        /// 近スタック項目の最大値
        /// </summary>
        public int RangeMax => 10;

        /// <summary>
        /// 初期化を行う
        /// </summary>
        /// <param name="maxItems">最大項目数</param>
        /// <param name="items">近スタック項目</param>
        public void Initialize(int? maxItems, IEnumerable<RecentStackedItem> items)
        {
            // A missing or out-of-range limit keeps the previous one. The loaded items are not
            // trimmed to the limit.
            if (maxItems.HasValue && maxItems.Value >= RangeMin && maxItems.Value <= RangeMax)
                this.maxItems = maxItems.Value;

            Queue.Clear();
            // Clear runs before the null check, so passing null items leaves the queue empty
            // before the exception is thrown.
            Queue.AddRange(items ?? throw new ArgumentNullException());
        }

        /// <summary>
        /// キューに近スタック項目を追加する
        /// </summary>
        /// <param name="item">近スタック項目</param>
        public void Enqueue(RecentStackedItem item)
        {
            // With a limit of 0, nothing is added and no event is raised.
            if (MaxItems <= 0)
                return;

            // An earlier equal entry is removed first, so stacking an item again moves it to the
            // end with the new item's time. That entry is not reported as removed.
            var targetItem = Queue.FirstOrDefault(x => IsEqualValue(x, item));
            if (targetItem != null)
                Queue.Remove(targetItem);

            //AddedItemの値を、RemovedItemsに取り込んでしまわないように個別でremoveする
            var removed = new List<RecentStackedItem>();
            // With a limit of 3 and queue [A,B,C], enqueueing D drops A, giving [B,C,D], and the
            // event carries D with A removed. Enqueueing B instead gives [A,C,B] and drops
            // nothing.
            if (Queue.Count() >= MaxItems)
            {
                var removeItem = Queue.First();
                Queue.Remove(removeItem);

                removed.Add(removeItem);
            }
            Queue.Add(item);

            RecentItemChanged?.Invoke(this, new RecentStackedEventArgs(item, removed.ToArray()));
        }

        /// <summary>
        /// 表示可能な近スタック項目の一覧を取得する
        /// </summary>
        /// <returns>近スタック項目の配列</returns>
        public IEnumerable<RecentStackedItem> GetItems()
        {
            // Returns a copy, so callers cannot change the queue through the result.
            return Queue.ToArray();
        }

        /// <summary>
        /// 近スタック項目を全て削除する
        /// </summary>
        public void RemoveAll()
        {
            // An empty queue raises no event.
            if (!Queue.Any())
                return;

            var removed = Queue.ToArray();
            Queue.Clear();
            RecentItemChanged?.Invoke(this, new RecentStackedEventArgs(null, removed));
        }

        /// <summary>
        /// 値が等しいかどうかを取得する
        /// </summary>
        /// <param name="source">比較対象</param>
        /// <param name="target">比較先</param>
        /// <returns>値が等しいかどうか</returns>
        private bool IsEqualValue(RecentStackedItem source, RecentStackedItem target)
        {
            return source.Code == target.Code
                && source.DisplayCode == target.DisplayCode
                && source.Kind == target.Kind;
        }
    }
}
