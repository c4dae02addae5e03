/*
 * Orders keyword-completion suggestions by recent use, drawing on a price-table orderer and a
 * basic unit-price orderer supplied from outside instead of keeping its own queue. AddRecent sends
 * each used stack to the orderer that matches its type. GetOrderedItems joins the suggestions to
 * the combined recent entries on code, display code and kind. Each suggestion is wrapped with its
 * latest use time and ordered by that time, then kind, then display code.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.KeywordComplement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Model.RecentStackOrders
{
    /// <summary>
    /// キーワード補完の最近使用並び替えクラス
    /// </summary>
    public sealed class KeywordComplementRecentStackOrderer : RecentStackOrderer<KeywordComplementItemAdapter, IKeywordComplementItem>
    {
        #region このクラスで使用している型 ================================================================================

        /// <summary>
        /// キーワード補完の項目を比較する型
        /// </summary>
        private class KeywordComplementComparer : IComparer<KeywordComplementItemAdapter>
        {
            /// <summary>
            /// Later use sorts first, and a suggestion never used, with DateTime.MinValue, sorts after
            /// every used one. Ties go to the lower integer kind, then to the display code under
            /// culture-sensitive string.Compare; for example, two unused suggestions of one kind
            /// coded "10" and "9" put "10" first.
            /// </summary>
            int IComparer<KeywordComplementItemAdapter>.Compare(KeywordComplementItemAdapter x, KeywordComplementItemAdapter y)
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
        /// 見積設定の最近使用順位クラス
        /// </summary>
        private PriceTableRecentStackOrderer PriceTableRecentStackOrderer { get; }

        /// <summary>
        /// 共通単価の最近使用順位クラス
        /// </summary>
        private BasicUnitPriceRecentStackOrderer BasicUnitPriceRecentStackOrderer { get; }

        /// <summary>
        /// 基底クラスオーバーライド用比較オブジェクト
        /// </summary>
        protected override IComparer<KeywordComplementItemAdapter> OrderComparer { get; } = new KeywordComplementComparer();

        #endregion

        #region コンストラクタ ================================================================================

        /// <summary>
        /// 引数付きのコンストラクタです
        /// </summary>
        /// <param name="priceTableRecentStackOrderer">見積設定の最近使用順位クラス</param>
        /// <param name="basicUnitPriceRecentStackOrderer">共通単価の最近使用順位クラス</param>
        /// <exception cref="ArgumentNullException">見積設定の最近使用順位クラス、または共通単価の最近使用順位クラスがnullの場合、スローされます</exception>
        public KeywordComplementRecentStackOrderer(PriceTableRecentStackOrderer priceTableRecentStackOrderer, BasicUnitPriceRecentStackOrderer basicUnitPriceRecentStackOrderer)
            : base()
        {
            // A null for either orderer throws ArgumentNullException. Recents added here go
            // straight into the shared instances passed in, which other orderers may also hold.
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
            // Routing matches the cross-search orderer: price-table stacks go to one orderer, and
            // basic unit-price and system unit-price stacks go to the other. The basic unit-price
            // orderer throws NotSupportedException for a stack that fits none of its four cases.
            switch (baseStack)
            {
                case IPriceTableStack _: // 見積設定
                    this.PriceTableRecentStackOrderer.AddRecent(baseStack);
                    break;
                case IBasicUnitPriceStack _: // 基礎単価
                case ISystemUnitPriceStack _: // システム単価
                    this.BasicUnitPriceRecentStackOrderer.AddRecent(baseStack);
                    break;
                // Any other stack, including null because a type pattern never matches null, adds
                // nothing and raises no error.
                default:
                    // 該当しない場合は最近使用情報に追加しない
                    break;
            }
        }

        /// <summary>
        /// 最近使用情報のリストを取得します
        /// </summary>
        public override IEnumerable<RecentStackedItem> GetRecentStackedItems()
        {
            // Builds one list from both orderers, with price-table entries ahead of basic
            // unit-price entries.
            var tmp = new List<RecentStackedItem>();

            // Each orderer's entries are enumerated immediately, so later changes to either queue
            // do not alter the returned array.
            tmp.AddRange(this.PriceTableRecentStackOrderer.GetRecentStackedItems());
            tmp.AddRange(this.BasicUnitPriceRecentStackOrderer.GetRecentStackedItems());

            // ToArrayは本処理上必須
            return tmp.ToArray();
        }

        /// <summary>
        /// 指定したキーワード補完アイテムの最近使用情報を参照して、アイテムを並び替えたリストを返します
        /// </summary>
        /// <param name="sourceItems">並び替え元のリスト</param>
        /// <param name="isTopRecentStack">並び替えたときに、最近使用したアイテムを一番上に持ってくるかを指定します</param>
        /// <returns>最近使用情報を参照して並び替えたISpecificationItemリスト</returns>
        public override IEnumerable<KeywordComplementItemAdapter> GetOrderedItems(IEnumerable<IKeywordComplementItem> sourceItems, bool isTopRecentStack = true)
        {
            // 引数が無い場合は例外スロー
            if (sourceItems == null) throw new ArgumentNullException();

            // キーワード補完リストと最近使用項目リストを組み合わせる
            return this.GetOrderedItemsCommon(
                sourceItems,
                (source) => new RecentItemJoinKey(source.Code, source.DisplayCode, source.Kind),
                (recent) => new RecentItemJoinKey(recent.Code, recent.DisplayCode, recent.Kind),
                (source, recents) => new KeywordComplementItemAdapter(source, isTopRecentStack ? recents.FirstOrDefault()?.LatestStackedDateTime : null));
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
