namespace Privizo.Types
{
    /// <summary>
    /// キーワード補填品目種類
    /// </summary>
    public enum KeywordComplementItemKindType
    {
        /// <summary>
        /// 0:未選択
        /// </summary>
        DEFAULT = 0,

        /// <summary>
        /// 1:歩掛
        /// </summary>
        YARDSTICK = 1,

        /// <summary>
        /// 2:オリジナル歩掛
        /// </summary>
        ORIGINAL_YARDSTICK = 2,

        /// <summary>
        /// 3:施工パッケージ
        /// </summary>
        CONSTRUCTION_PACKAGE = 3,

        /// <summary>
        /// 4:オリジナル施工パッケージ
        /// </summary>
        ORIGINAL_CONSTRUCTION_PACKAGE = 4,

        /// <summary>
        /// 5:機械運転日報
        /// </summary>
        MACHINE_OPERATION = 5,

        /// <summary>
        /// 6:オリジナル機械運転日報
        /// </summary>
        ORIGINAL_MACHINE_OPERATION = 6,

        /// <summary>
        /// 7:基礎単価
        /// </summary>
        BASIC_UNIT_PRICE = 7,

        /// <summary>
        /// 8:オリジナル基礎単価
        /// </summary>
        ORIGINAL_BASIC_UNIT_PRICE = 8,

        /// <summary>
        /// 9:本体登録基礎単価
        /// </summary>
        REGISTRATION_BASIC_UNIT_PRICE = 9,

        /// <summary>
        /// 10:市場単価
        /// </summary>
        SYSTEM_UNIT_PRICE = 10,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>DEFAULT の別名（003）</summary>
        Other = DEFAULT,
        /// <summary>BASIC_UNIT_PRICE の別名（003）</summary>
        BasicUnitPrice = BASIC_UNIT_PRICE,
        /// <summary>集計（003）</summary>
        Aggregate = 11,
        /// <summary>標準集計基礎単価（003）</summary>
        StandardAggregateBasicUnitPrice = 12,
    }
}
