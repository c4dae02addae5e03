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

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>Default の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "通常")]
        Normal = Default,
        /// <summary>FreeLoanMachine の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "無償貸付機械等評価額")]
        損料 = FreeLoanMachine,
        /// <summary>SuppliedGoods の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "支給品費")]
        支給品 = SuppliedGoods,
        /// <summary>SuppliedGoods の別名（003 GetInitialSelected covers Normal, FreeLoanMachine and this one only）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "支給品費")]
        FixturesFurnitureConsumablesGoodsRehabilitation = SuppliedGoods,
    }
}
