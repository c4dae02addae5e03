namespace Privizo.Types
{
    /// <summary>
    /// 積上げの経費区分集計先
    /// </summary>
    public enum ExpenseKindAggregateType
    {
        /// <summary>
        /// 通常
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "通常")]
        Default = 0,

        /// <summary>
        /// 無償貸付機械等評価額
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "無償貸付機械等評価額")]
        FreeLoanMachine,

        /// <summary>
        /// 支給品費
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "支給品費")]
        SuppliedGoods,
    }
}
