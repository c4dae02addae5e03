/*
 * Holds one recently used entry, identified by code, display code and kind, together with the time
 * it was last used. It is immutable, and the IsEqualValue methods match entries to entities by
 * those three values, ignoring the time.
 */
using System;
using Privizo.Core.StackData;
using Privizo.Types;

namespace Privizo.Model.RecentStackOrders
{
    /// <summary>
    /// 近スタック項目を管理する
    /// </summary>
    public class RecentStackedItem
    {
        /// <summary>
        /// システムコード
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// 表示コード
        /// </summary>
        public string DisplayCode { get; }

        /// <summary>
        /// (代価表キーワードの記入専用)：代価表の場合は不要、他の場合は必須
        /// </summary>
        public KeywordComplementItemKindType Kind { get; }

        /// <summary>
        /// 近スタック日時
        /// </summary>
        public DateTime LatestStackedDateTime { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="code">システムコード</param>
        /// <param name="displayCode">表示コード</param>
        /// <param name="kind">(代価表キーワードの記入専用)：代価表の場合は不要、他の場合は必須</param>
        public RecentStackedItem(string code, string displayCode, KeywordComplementItemKindType kind)
            : this(code, displayCode, kind, DateTime.Now)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="code">システムコード</param>
        /// <param name="displayCode">表示コード</param>
        /// <param name="kind">(代価表キーワードの記入専用)：代価表の場合は不要、他の場合は必須</param>
        /// <param name="latestStackedDateTime">近スタック日時</param>
        public RecentStackedItem(string code, string displayCode, KeywordComplementItemKindType kind, DateTime latestStackedDateTime)
        {
            // A null or empty code throws, so every stored or queued item has a code.
            if (string.IsNullOrEmpty(code))
                throw new ArgumentNullException();

            Code = code;
            // A null display code is stored as empty, so such an item matches only an entity whose
            // DisplayCode is empty, not one where it is null.
            DisplayCode = displayCode ?? string.Empty;
            Kind = kind;
            LatestStackedDateTime = latestStackedDateTime;
        }

        /// <summary>
        /// 値が等しいかどうかを取得する
        /// </summary>
        /// <param name="priceTable">代価表エンティティ</param>
        /// <returns>近スタック項目と等しい値かどうか</returns>
        public bool IsEqualValue(PriceTableHeaderEntity priceTable)
        {
            // Compares with priceTable.Code, while the orderer's join uses PriceTableCode. The
            // stacked time takes no part in the comparison.
            return Code == priceTable.Code
                && DisplayCode == priceTable.DisplayCode
                && Kind == priceTable.Kind;
        }

        /// <summary>
        /// For basic unit prices, the item's Code is compared with BasicUnitPriceCode.
        /// </summary>
        public bool IsEqualValue(BasicUnitPriceHeaderEntity basicUnitPrice)
        {
            return Code == basicUnitPrice.BasicUnitPriceCode
                && DisplayCode == basicUnitPrice.DisplayCode
                && Kind == basicUnitPrice.Kind;
        }
    }
}
