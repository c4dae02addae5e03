namespace Privizo.Types
{
    /// <summary>
    /// 対象列
    /// </summary>
    public enum CorrectionTargetType
    {
        /// <summary>
        /// 単価
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "単価")]
        UnitPrice = 0,

        /// <summary>
        /// 数量
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "数量")]
        Quantity = 1,

        /// <summary>
        /// 金額
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "金額")]
        Price = 2,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>未設定（011）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = -1,
        /// <summary>None の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        NotSet = -1,
        /// <summary>UnitPrice の別名（011）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "単価")]
        Base = UnitPrice,
    }
}
