/*
 * Orders basic unit-price items so that recently used ones come first, using a queue of recent
 * entries loaded from a stack database and saved back to it. AddRecent turns a unit-price,
 * sundry-expense, rent-detail or memo stack into an entry keyed by code, display code and kind,
 * then enqueues it. Change events from the queue are re-raised through RecentItemChanged.
 * GetOrderedItems joins the source items to the recent entries on that key and wraps each item
 * with its latest use time. The comparer defined here is the ordering exposed to the base class.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Function.KisoTankaSentaku.Model;
using Privizo.Model.DocumentRegistration;
using System;
using System.Collections.Generic;
using System.Linq;
using BasicUnitPriceItem = Privizo.Core.StackData.BasicUnitPriceHeaderEntity;

namespace Privizo.Model.RecentStackOrders
{
    /// <summary>
    /// 基礎単価の最近使用並び替えクラス
    /// </summary>
    public sealed class BasicUnitPriceRecentStackOrderer : RecentStackOrderer<BasicUnitPriceListItemAdapter, BasicUnitPriceItem>
    {
        #region このクラスで使用している型 ================================================================================

        /// <summary>
        /// 基礎単価アイテムを比較する型
        /// </summary>
        private class BasicUnitPriceComparer : IComparer<BasicUnitPriceListItemAdapter>
        {
            /// <summary>
            /// Items with a later use time come first, and never-used items, whose time is
            /// DateTime.MinValue, come after all used ones. For example, an item used at 10:00 compared with a
            /// never-used item gives -1. The second case fails both tests, since
            /// y is used and x is not later, so it gives 1.
            /// </summary>
            int IComparer<BasicUnitPriceListItemAdapter>.Compare(BasicUnitPriceListItemAdapter x, BasicUnitPriceListItemAdapter y)
            {
                if (x.LatestStackedDateTime != y.LatestStackedDateTime) return y.LatestStackedDateTime == DateTime.MinValue || x.LatestStackedDateTime > y.LatestStackedDateTime ? -1 : 1;
                // Among items with equal use times, parent node is compared ascending; equal nodes
                // fall through to display order.
                if (x.BasicUnitPrice.ParentNode != y.BasicUnitPrice.ParentNode) return x.BasicUnitPrice.ParentNode >= y.BasicUnitPrice.ParentNode ? 1 : -1;
                // 基礎単価の場合、表示順の差を比較する必要がある（表示順が逆だと常に0で内部処理上の不具合になるため）
                if (x.BasicUnitPrice.BasicUnitPriceDisplayOrder != y.BasicUnitPrice.BasicUnitPriceDisplayOrder) return x.BasicUnitPrice.BasicUnitPriceDisplayOrder >= y.BasicUnitPrice.BasicUnitPriceDisplayOrder ? 1 : -1;
                // Zero is returned only when the use time, parent node and display order all
                // match, so swapping x and y always flips the sign.
                return 0;
            }
        }

        #endregion

        #region イベント定義 ================================================================================

        /// <summary>
        /// 最近使用の項目が変化したときに発生します
        /// </summary>
        public event EventHandler<RecentStackedEventArgs> RecentItemChanged;

        #endregion

        #region 基底クラスオーバーライド ================================================================================

        /// <summary>
        /// 並び替えに使用する比較オブジェクト
        /// </summary>
        protected override IComparer<BasicUnitPriceListItemAdapter> OrderComparer { get; } = new BasicUnitPriceComparer();

        /// <summary>
        /// 指定したスタックの元になった情報を最近使用情報に追加します
        /// スタックインフォの派生クラスの型によって、最近使用する単価タイプを分けます
        /// </summary>
        /// <param name="baseStack">最近使用情報に追加するスタック</param>
        /// <exception cref="ArgumentNullException">パラメータbaseStackにnullが渡された場合、スローされます</exception>
        /// <exception cref="NotSupportedException">指定されたスタックが基礎単価に変換できない場合、スローされます</exception>
        public override void AddRecent(IBaseStack baseStack)
        {
            // 指定スタックがnullの場合は、ArgumentNullExceptionをスロー
            if (baseStack == null) throw new ArgumentNullException();

            // スタックのデータ型によって処理を変える
            RecentStackedItem item;
            // All four accepted stack types build the entry from the same three values: the
            // unit-price code, the display code and the keyword-complement kind the stack reports.
            switch (baseStack)
            {
                case IBasicUnitPriceStack stack: // 通常の基礎単価
                    item = new RecentStackedItem(stack.BasicUnitPriceCode.Value, stack.DisplayCode.Value, stack.GetKeywordComplementItemKind());
                    break;
                case ISundryExpenseStack stack: // 雑経費
                    item = new RecentStackedItem(stack.BasicUnitPriceCode.Value, stack.DisplayCode.Value, stack.GetKeywordComplementItemKind());
                    break;
                case RateDetailStackEntity stack: // 賃料詳細
                    item = new RecentStackedItem(stack.BasicUnitPriceCode.Value, stack.DisplayCode.Value, stack.GetKeywordComplementItemKind());
                    break;
                case MemoStackEntity stack: // メモ
                    item = new RecentStackedItem(stack.BasicUnitPriceCode.Value, stack.DisplayCode.Value, stack.GetKeywordComplementItemKind());
                    break;
                default:
                    // A stack of any other type throws, and nothing is enqueued.
                    throw new NotSupportedException();
            }

            // 最近使用のアイテムスタックに追加
            RecentStackedItems.Enqueue(item);
        }

        /// <summary>
        /// 最近使用情報のリストを取得します
        /// </summary>
        public override IEnumerable<RecentStackedItem> GetRecentStackedItems()
        {
            // ベースの値をそのまま返却
            return RecentStackedItems.GetItems();
        }

        /// <summary>
        /// 指定した基礎単価アイテムの最近使用情報を参照して、アイテムを並び替えたリストを返します
        /// </summary>
        /// <param name="sourceItems">並び替え元のリスト</param>
        /// <param name="isTopRecentStack">並び替えたときに、最近使用したアイテムを一番上に持ってくるかを指定します</param>
        /// <returns>最近使用情報を参照して並び替えたISpecificationItemリスト</returns>
        public override IEnumerable<BasicUnitPriceListItemAdapter> GetOrderedItems(IEnumerable<BasicUnitPriceItem> sourceItems, bool isTopRecentStack = true)
        {
            // 引数が無い場合は例外スロー
            if (sourceItems == null) throw new ArgumentNullException();

            // With isTopRecentStack false, the recent key selector returns null and every adapter
            // gets a null use time. The comparer then orders only by parent node and display
            // order, so recent use has no effect.
            if (isTopRecentStack)
            {
                // 基礎単価リストと最近使用項目リストを組み合わせる
                return GetOrderedItemsCommon(
                    sourceItems,
                    (source) => new RecentItemJoinKey(source.BasicUnitPriceCode, source.DisplayCode, source.Kind),
                    (recent) => new RecentItemJoinKey(recent.Code, recent.DisplayCode, recent.Kind),
                    (source, recents) => new BasicUnitPriceListItemAdapter(source, recents.FirstOrDefault()?.LatestStackedDateTime));
            }

            // 基礎単価リストと最近使用項目リストを組み合わせる
            return GetOrderedItemsCommon(
                sourceItems,
                (source) => new RecentItemJoinKey(source.BasicUnitPriceCode, source.DisplayCode, source.Kind),
                (recent) => null,
                (source, recents) => new BasicUnitPriceListItemAdapter(source, null));
        }

        /// <summary>
        /// 最近使用したデータを保存します
        /// </summary>
        public void Save()
        {
            // Saves the queue's current items together with its capacity, then optimizes the stack
            // database; the manager is disposed afterwards.
            using (var mgr = new RecentStackDBManager())
            {
                // 最近使用したデータを保存
                mgr.SaveBasicUnitPriceRecents(RecentStackedItems.MaxItems, RecentStackedItems.GetItems());

                // 最後に最適化
                mgr.Optimize();
            }
        }

        /// <summary>
        /// 最近使用アイテムキューを生成
        /// </summary>
        /// <returns>最近使用アイテムキュー</returns>
        protected override RecentStackedItemQueue CreateRecentStackedItemQueue()
        {
            // Reads the saved capacity and items, loads them into a new queue, and attaches the
            // change handler so that later queue changes surface as RecentItemChanged.
            using (var mgr = new RecentStackDBManager())
            {
                // 保存された最近使用情報を取得
                var maxItems = mgr.GetBasicUnitPriceMaxItems();
                var items = mgr.GetBasicUnitPriceRecentStackedItems();

                // 最近使用アイテム（仕訳表）に最近使用情報を追加
                var recents = new RecentStackedItemQueue();
                // Initialize runs before the handler is attached, so any event raised while
                // loading does not reach RecentItemChanged.
                recents.Initialize(maxItems, items);

                // 最近使用アイテム（仕訳表）にイベントを設定
                recents.RecentItemChanged += RecentStackedItems_RecentItemChanged;

                return recents;
            }
        }

        #endregion

        #region イベント伝達 ================================================================================

        /// <summary>
        /// 最近使用の項目が変更されたとき
        /// </summary>
        private void RecentStackedItems_RecentItemChanged(object sender, RecentStackedEventArgs e)
        {
            // 変更状態を他オブジェクトに伝達する
            RecentItemChanged?.Invoke(this, e);
        }

        #endregion
    }
}
