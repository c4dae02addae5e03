/*
 * Orders cross-search results, which mix price-table and basic unit-price entries, by recent use
 * without keeping a recent queue of its own. It holds a price-table orderer and a basic unit-price
 * orderer supplied from outside. Each used stack is sent to the orderer that matches its type, and
 * the recent entries of both are read back for the join. Results are wrapped in adapters that
 * carry the latest use time, then ordered by that time, then kind, then display code.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Function.KisoTankaSentaku.Model;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Unknown;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Privizo.Model.RecentStackOrders
{
    /// <summary>
    /// クロスサーチ結果の最近使用並び替えクラス
    /// </summary>
    public sealed class CrossSearchRecentStackOrderer : RecentStackOrderer<CrossSearchItemAdapter, ICrossSearchItem>
    {
        #region このクラスで使用している型 ================================================================================

        /// <summary>
        /// クロスサーチ結果を比較する型
        /// </summary>
        private class CrossSearchComparer : IComparer<CrossSearchItemAdapter>
        {
            /// <summary>
            /// Recency comes first: a later time sorts earlier, and a never-used one (DateTime.MinValue)
            /// sorts last. Ties break on kind by its integer value, ascending, and then on display code
            /// using culture-sensitive string.Compare. For example, two never-used items of the
            /// same kind with codes "A1" and "B2" put "A1" first.
            /// </summary>
            int IComparer<CrossSearchItemAdapter>.Compare(CrossSearchItemAdapter x, CrossSearchItemAdapter y)
            {
                if (x.LatestStackedDateTime != y.LatestStackedDateTime) return y.LatestStackedDateTime == DateTime.MinValue || x.LatestStackedDateTime > y.LatestStackedDateTime ? -1 : 1;
                if (x.Item.Kind != y.Item.Kind) return x.Item.Kind.ToInt() < y.Item.Kind.ToInt() ? -1 : 1;
                if (x.Item.DisplayCode != y.Item.DisplayCode) return string.Compare(x.Item.DisplayCode, y.Item.DisplayCode);
                return 0;
            }
        }

        #endregion

        #region プロパティ定義 ================================================================================

        /// <summary>
        /// 基底クラスオーバーライド用比較オブジェクト
        /// </summary>
        protected override IComparer<CrossSearchItemAdapter> OrderComparer { get; } = new CrossSearchComparer();

        /// <summary>
        /// 見積設定の最近使用順位クラス
        /// </summary>
        private PriceTableRecentStackOrderer PriceTableRecentStackOrderer { get; }

        /// <summary>
        /// 共通単価の最近使用順位クラス
        /// </summary>
        private BasicUnitPriceRecentStackOrderer BasicUnitPriceRecentStackOrderer { get; }

        #endregion

        #region コンストラクタ ================================================================================

        /// <summary>
        /// 引数付きのコンストラクタです
        /// </summary>
        /// <param name="priceTableRecentStackOrderer">見積設定の最近使用順位クラス</param>
        /// <param name="basicUnitPriceRecentStackOrderer">共通単価の最近使用順位クラス</param>
        /// <exception cref="ArgumentNullException">見積設定の最近使用順位クラス、または共通単価の最近使用順位クラスがnullの場合、スローされます</exception>
        public CrossSearchRecentStackOrderer(PriceTableRecentStackOrderer priceTableRecentStackOrderer, BasicUnitPriceRecentStackOrderer basicUnitPriceRecentStackOrderer)
        {
            // Neither orderer may be null. The references are stored as given, so recents added
            // through this class land in those orderers' queues and are visible to any other
            // holder of the same instances.
            this.PriceTableRecentStackOrderer = priceTableRecentStackOrderer ?? throw new ArgumentNullException();
            this.BasicUnitPriceRecentStackOrderer = basicUnitPriceRecentStackOrderer ?? throw new ArgumentNullException();
        }

        #endregion

        #region 公開メソッド定義 ================================================================================

        /// <summary>
        /// 指定したスタックの元になった情報を最近使用情報に追加します
        /// スタックインフォの派生クラスの型によって、最近使用する単価タイプを分けます
        /// 見積設定の項目は見積設定用の最近使用順位クラスに追加され、
        /// 共通単価、システム単価の項目は共通単価用の最近使用順位クラスに追加されます
        /// </summary>
        /// <param name="baseStack">最近使用情報に追加するスタック</param>
        /// <exception cref="NotSupportedException">指定されたスタックが基礎単価に変換できない場合、スローされます</exception>
        public override void AddRecent(IBaseStack baseStack)
        {
            // Price-table stacks go to the price-table orderer. Basic unit-price and system
            // unit-price stacks go to the basic unit-price orderer, whose AddRecent throws
            // NotSupportedException for a stack that matches none of its own four cases.
            switch (baseStack)
            {
                case IPriceTableStack _: // 見積設定
                    this.PriceTableRecentStackOrderer.AddRecent(baseStack);
                    break;
                case IBasicUnitPriceStack _: // 基礎単価
                case ISystemUnitPriceStack _: // システム単価
                    this.BasicUnitPriceRecentStackOrderer.AddRecent(baseStack);
                    break;
                // Stacks of any other type, and a null stack (which no type pattern matches), are
                // ignored without an error.
                default:
                    // 該当しない場合は最近使用情報に追加しない
                    break;
            }
        }

        /// <summary>
        /// 指定したクロスサーチ結果の最近使用情報を参照して、アイテムを並び替えたリストを返します
        /// </summary>
        /// <param name="sourceItems">並び替え元のリスト</param>
        /// <param name="isTopRecentStack">並び替えたときに、最近使用したアイテムを一番上に持ってくるかを指定します</param>
        /// <returns>最近使用情報を参照して並び替えたISpecificationItemリスト</returns>
        public override IEnumerable<CrossSearchItemAdapter> GetOrderedItems(IEnumerable<ICrossSearchItem> sourceItems, bool isTopRecentStack = true)
        {
            // 引数が無い場合は例外スロー
            if (sourceItems == null) throw new ArgumentNullException();

            // 共通項目リストと最近使用項目リストを組み合わせる
            return this.GetOrderedItemsCommon(
                sourceItems,
                (source) => new RecentItemJoinKey(source.Code, source.DisplayCode, source.Kind),
                (recent) => new RecentItemJoinKey(recent.Code, recent.DisplayCode, recent.Kind),
                (source, recents) => new CrossSearchItemAdapter(source, isTopRecentStack ? recents.FirstOrDefault()?.LatestStackedDateTime : null));
        }

        /// <summary>
        /// 最近使用情報のリストを取得します
        /// </summary>
        public override IEnumerable<RecentStackedItem> GetRecentStackedItems()
        {
            // Combines the recent entries of both orderers, with price-table entries first.
            var tmp = new List<RecentStackedItem>();

            // AddRange enumerates each orderer's entries at once, so the result reflects both
            // queues as they are at the time of this call.
            tmp.AddRange(this.PriceTableRecentStackOrderer.GetRecentStackedItems());
            tmp.AddRange(this.BasicUnitPriceRecentStackOrderer.GetRecentStackedItems());

            // ToArrayは本処理上必須
            return tmp.ToArray();
        }

        /// <summary>
        /// 最近使用アイテムキューを生成
        /// </summary>
        /// <returns>最近使用アイテムキュー</returns>
        protected override RecentStackedItemQueue CreateRecentStackedItemQueue()
        {
            // 本クラスに最近使用アイテムキューは存在しない
            throw new NotImplementedException();
        }

        #endregion
    }
}
