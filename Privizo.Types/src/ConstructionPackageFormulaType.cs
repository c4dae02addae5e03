namespace Privizo.Types
{
    /// <summary>
    /// 施工パッケージ計算方式
    /// </summary>
    public enum ConstructionPackageFormulaType
    {
        /// <summary>
        /// 施工パッケージ
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "施工パッケージ")]
        DEFAULT = 1,

        /// <summary>
        /// 施工パッケージ（支給品）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "施工パッケージ（支給品）")]
        DEFAULT_SIKYUHIN = 2,

        /// <summary>
        /// 支給品
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "支給品")]
        SIKYUHIN = 3,

        /// <summary>
        /// 支給品（経費）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "支給品（経費）")]
        KEIHI_SIKYUHIN = 4,

        [System.ComponentModel.DataAnnotations.Display(Name = "無償貸付機械（経費・損耗費有り）")]
        MUSYOKASITUKESONMOU = 5,

        [System.ComponentModel.DataAnnotations.Display(Name = "無償貸付機械（経費・損耗費無し）")]
        MUSYOKASITUKE = 6,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>008</summary>
        NISAGOKINZEIKOMI = 7,
        /// <summary>008</summary>
        NISAGOKINZEIKOMI_SIKYUHIN = 8,
        /// <summary>003</summary>
        AreaUnitPrice = 101,
        /// <summary>003</summary>
        AreaUnitPriceHasSuppliedGoods = 102,
        /// <summary>003</summary>
        EstimateAreaUnitPrice = 103,
        /// <summary>003</summary>
        ExpenseKindAggregate = 104,
        /// <summary>003</summary>
        LaborCost = 105,
        /// <summary>003</summary>
        StandardUnitPrice = 106,
        /// <summary>003</summary>
        不労_共通仮設費の場合 = 107,
        /// <summary>003</summary>
        労務単価方式の場合 = 108,
        /// <summary>003</summary>
        労務費算出単価の場合 = 109,
    }
}
