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
    }
}
