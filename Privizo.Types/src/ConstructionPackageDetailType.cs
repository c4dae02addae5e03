/*
 * Names the detail codes of a construction package, numbered 0 to 15 in this order: the standard
 * price P, machine K with K1 to K3, labor R with R1 to R4, material Z with Z1 to Z4, and the
 * market price S. Further row and formula kinds follow from 100 up.
 * ConstructionPackageDetailTypeExtension turns the code letters into these values and sorts them
 * into machine, labor and material groups. None of its groupings includes P or any value from 100
 * up.
 */
namespace Privizo.Types
{
    /// <summary>
    /// A string can reach only 0 to 15 through ToConstructionPackageDetailType. Values from 100 up
    /// arrive only from code or from an integer conversion such as ToEnum.
    /// </summary>
    public enum ConstructionPackageDetailType
    {
        /// <summary>
        /// 標準単価
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "標準単価（P）")]
        P = 0,

        /// <summary>
        /// 機械
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "機械（K）")]
        K = 1,

        /// <summary>
        /// 機械（機種）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "機械（K1）")]
        K1 = 2,

        /// <summary>
        /// 機械（損料）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "機械（K2）")]
        K2 = 3,

        /// <summary>
        /// 機械（賃料）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "機械（K3）")]
        K3 = 4,

        /// <summary>
        /// 労務
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務（R）")]
        R = 5,

        /// <summary>
        /// 労務（人工）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務（R1）")]
        R1 = 6,

        /// <summary>
        /// 労務（諸経費）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務（R2）")]
        R2 = 7,

        /// <summary>
        /// 労務（単価）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務（R3）")]
        R3 = 8,

        /// <summary>
        /// 労務（計算単価）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務（R4）")]
        R4 = 9,

        /// <summary>
        /// 材料
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料（Z）")]
        Z = 10,

        /// <summary>
        /// 材料（数量）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料（Z1）")]
        Z1 = 11,

        /// <summary>
        /// 材料（単価）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料（Z2）")]
        Z2 = 12,

        /// <summary>
        /// 材料（諸経費）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料（Z3）")]
        Z3 = 13,

        /// <summary>
        /// 材料（賃料）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料（Z4）")]
        Z4 = 14,

        /// <summary>
        /// S carries only a Display name. IsMachineLaborMaterialMarketItem is the only grouping
        /// that returns true for it.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "市場単価（S）")]
        S = 15,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new. 0-15 are the detail codes of the master (P, K, K1 ... S); 100 and up are the client-side rows and formula targets of 003/008.
        [System.ComponentModel.DataAnnotations.Display(Name = "標準単価")]
        StandardUnitPrice = 100,
        /// <summary>StandardUnitPrice の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "標準単価")]
        標準単価 = StandardUnitPrice,
        /// <summary>
        /// Values 101 to 103 carry Display names, so GetDisplayName returns 労務費, 副材料 and 支給材料 for
        /// them. StandardUnitPrice and its alias 標準単価 share 100, and both display as 標準単価.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務費")]
        LaborCost = 101,
        [System.ComponentModel.DataAnnotations.Display(Name = "副材料")]
        SubMaterial = 102,
        [System.ComponentModel.DataAnnotations.Display(Name = "支給材料")]
        SupplyMaterial = 103,
        /// <summary>
        /// From here to UnitUnitCostRateTarget (136), no member has a Display attribute and none
        /// has an alias. GetDisplayName therefore finds no name on the field or on any field of
        /// equal value, and falls back to ToString; for 104 it returns "LaborCostFourNotation".
        /// </summary>
        LaborCostFourNotation = 104,
        LaborCostFiveNotation = 105,
        LaborCostSixNotation = 106,
        SubMaterialFourNotation = 107,
        SubMaterialFiveNotation = 108,
        SubMaterialSixNotation = 109,
        SupplyMaterialFiveNotation = 110,
        SupplyMaterialSixNotation = 111,
        NormalDetailEstimateAreaUnitPricesLaborCost = 112,
        NormalDetailEstimateAreaUnitPricesLoss = 113,
        NormalDetailEstimateAreaUnitPricesMaterial = 114,
        PureLaborExpensesDetailEstimateAreaUnitPricesLaborCost = 115,
        PureLaborExpensesDetailEstimateAreaUnitPricesMetrial = 116,
        SpecialDetailEstimateAreaUnitPricesLaborCost = 117,
        SpecialDetailEstimateAreaUnitPricesLoss = 118,
        SpecialDetailEstimateAreaUnitPricesMaterial = 119,
        UnitPriceBasedDetailEstimateAreaUnitPricesLaborCost = 120,
        UnitPriceBasedDetailEstimateAreaUnitPricesLoss = 121,
        UnitPriceBasedDetailEstimateAreaUnitPricesMaterial = 122,
        ConstructEquipmentCost = 123,
        ConstructionCostIncludeProfitTarget = 124,
        ExpenseKindAggregate = 125,
        ExpensesRateTarget = 126,
        GeneralExpenseRateTarget = 127,
        GeneralExpensesRate = 128,
        NewLaborProductivity = 129,
        OthersExpensesRateTarget = 130,
        OthersFreightRateTarget = 131,
        OthersIndirectCostRate = 132,
        ProfitRateTarget = 133,
        SiteManagementFeeRateTarget = 134,
        UnitIndirectConstructionCostTarget = 135,
        /// <summary>
        /// 136 is the highest value, and 104 to 136 has no gaps, so a new member at the end takes
        /// 137 to stay unique.
        /// </summary>
        UnitUnitCostRateTarget = 136,
    }
}
