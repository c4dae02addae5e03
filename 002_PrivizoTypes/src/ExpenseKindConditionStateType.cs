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
    }
}
