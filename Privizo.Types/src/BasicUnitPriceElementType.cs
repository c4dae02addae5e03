namespace Privizo.Types
{
    /// <summary>
    /// 集計要素種類
    /// </summary>
    public enum BasicUnitPriceElementType
    {
        /// <summary>
        /// なし。
        /// </summary>
        None = 0,
        /// <summary>
        /// 分類
        /// </summary>
        Category = 1,
        /// <summary>
        /// 基礎単価
        /// </summary>
        BasicUnitPrice = 2,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>無効（DB の値が不正）</summary>
        Invalid = -1,
        /// <summary>Category の別名（大分類行）</summary>
        LARGE = Category,
        /// <summary>BasicUnitPrice の別名（中分類＝基礎単価行）</summary>
        MEDIUM = BasicUnitPrice,
    }
}
