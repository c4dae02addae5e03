namespace Privizo.Types
{
    /// <summary>
    /// 経費項目の合算時の扱い
    /// </summary>
    public enum ExpenseKindItemCombineType
    {
        /// <summary>
        /// 通常
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 合算時のみ
        /// </summary>
        CombineOnly = 1,
    }
}
