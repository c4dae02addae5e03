namespace Privizo.Types
{
    /// <summary>
    /// 経費区分項目の計算方式タイプの列挙です。
    /// </summary>
    public enum ExpenseKindItemType
    {
        /// <summary>
        /// 項目
        /// </summary>
        Item = 0,

        /// <summary>
        /// 積算相当額
        /// </summary>
        StackAmount = 1,

        /// <summary>
        /// 対象額
        /// </summary>
        TargetAmount = 2,

        /// <summary>
        /// 率
        /// </summary>
        Rate = 3,

        /// <summary>
        /// 率算定額
        /// </summary>
        RateAmount = 4,

        /// <summary>
        /// 額
        /// </summary>
        Amount = 5,

        /// <summary>
        /// 経費額
        /// </summary>
        TotalAmount = 6,
    }
}
