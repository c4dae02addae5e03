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
    }
}
