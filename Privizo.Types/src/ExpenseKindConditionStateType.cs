namespace Privizo.Types
{
    /// <summary>
    /// 経費区分状態(無効、部分有効、有効)
    /// </summary>
    public enum ExpenseKindConditionStateType
    {
        /// <summary>
        /// 無効
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "無効")]
        NotValid = 0,

        /// <summary>
        /// 有効
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "有効")]
        Valid = 1,

        /// <summary>
        /// 部分有効
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "部分有効")]
        PartValid = 2,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>NotValid の別名（008: 既定の状態）</summary>
        Default = NotValid,
        /// <summary>通常（003）</summary>
        Normal = 3,
        /// <summary>未チェック（003）</summary>
        NotChecked = 4,
        /// <summary>対象外（003）</summary>
        NotIncluded = 5,
        /// <summary>指定あり（003）</summary>
        Specified = 6,
    }
}
