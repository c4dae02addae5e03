/*
 * Classifies a basic unit price row. The kinds are the plain price, sundry-expense rows in three
 * rate and rounding variants, memo, rate-detail rows, and cost kinds such as labor, rent, loss and
 * material, followed by aggregate, sundry and correction kinds numbered 18 to 27. The numbers skip
 * 1 to 4 and 11, so a value is not a position, and code must compare by member rather than by
 * index. Four names share -1 and many others alias existing kinds. Each alias repeats the Display
 * name of its target, so GetDisplayName gives the same text whichever name ToString reports.
 */
namespace Privizo.Types
{
    /// <summary>
    /// default(BasicUnitPriceType) is 0, so a ToEnum call without an explicit default falls back to
    /// BasicUnitPrice, not to None. For example, "abc".ToEnum&lt;BasicUnitPriceType&gt;() fails
    /// int.TryParse, and GetValidEnum then returns 0 because 0 is defined. Passing None as the
    /// default gives -1 instead, which is also defined.
    /// </summary>
    public enum BasicUnitPriceType
    {
        /// <summary>
        /// 基礎単価
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "基礎単価")]
        BasicUnitPrice = 0,

        /// <summary>
        /// 諸雑費(率)
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(率)")]
        SundryExpenseRate = 5,

        /// <summary>
        /// 諸雑費(率+丸め)
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(率＋まるめ)")]
        SundryExpenseRateRound = 6,

        /// <summary>
        /// 諸雑費(丸め)
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(まるめ)")]
        SundryExpenseRound = 7,

        /// <summary>
        /// メモ
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "メモ行")]
        Memo = 8,

        /// <summary>
        /// 事業損失防止施設費
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "事業損失防止施設費")]
        BusinessLossPrevention = 9,

        /// <summary>
        /// 仮設費率詳細
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "仮設費率詳細")]
        TemporaryCost = 10,

        /// <summary>
        /// 損耗費
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損耗費")]
        Loss = 12,

        /// <summary>
        /// 労務費
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務費")]
        LaborCost = 13,

        /// <summary>
        /// (機械)賃料
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "賃料（機械）")]
        RentMachine = 14,

        /// <summary>
        /// (材料)賃料
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "賃料（材料）")]
        RentMaterial = 15,

        /// <summary>
        /// 損料
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損料")]
        MachineLoss = 16,

        /// <summary>
        /// 材料費
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料費")]
        Material = 17,

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new. Numbers 18-27 are not in the master reader (013 BaseExcel); they are 003-only kinds.
        /// <summary>未設定（011/013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = -1,
        /// <summary>None の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        NONE = -1,
        /// <summary>None の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        NotSet = -1,
        /// <summary>None の別名（003: 単価情報が無い）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        Invalid = -1,
        /// <summary>BasicUnitPrice の別名（011）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "基礎単価")]
        Base = BasicUnitPrice,
        /// <summary>BasicUnitPrice の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "基礎単価")]
        Basic = BasicUnitPrice,
        /// <summary>SundryExpenseRate の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(率)")]
        Discount = SundryExpenseRate,
        /// <summary>SundryExpenseRate の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(率)")]
        SUNDRY_EXPENSE_RATE = SundryExpenseRate,
        /// <summary>SundryExpenseRateRound の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(率＋まるめ)")]
        DiscountRound = SundryExpenseRateRound,
        /// <summary>SundryExpenseRateRound の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(率＋まるめ)")]
        SUNDRY_EXPENSE_RATE_ROUND = SundryExpenseRateRound,
        /// <summary>SundryExpenseRound の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(まるめ)")]
        Round = SundryExpenseRound,
        /// <summary>SundryExpenseRound の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(まるめ)")]
        SUNDRY_EXPENSE_ROUND = SundryExpenseRound,
        /// <summary>BusinessLossPrevention の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "事業損失防止施設費")]
        BUSINESS_LOSS_PREVENTION_EQUIPMENT = BusinessLossPrevention,
        /// <summary>TemporaryCost の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "仮設費率詳細")]
        HoldingExpenseDetails = TemporaryCost,
        /// <summary>TemporaryCost の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "仮設費率詳細")]
        OUTBUILDING_RATE_DETAIL = TemporaryCost,
        /// <summary>Loss の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損耗費")]
        Wear = Loss,
        /// <summary>Loss の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損耗費")]
        WearCost = Loss,
        /// <summary>LaborCost の別名（003/013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務費")]
        Labor = LaborCost,
        /// <summary>RentMachine の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "賃料（機械）")]
        MachineRent = RentMachine,
        /// <summary>RentMaterial の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "賃料（材料）")]
        MaterialRent = RentMaterial,
        /// <summary>MachineLoss の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損料")]
        SubjectToUsage = MachineLoss,
        /// <summary>MachineLoss の別名（003）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損料")]
        LossRateCost = MachineLoss,
        /// <summary>
        /// Values 18 and 19 continue directly after Material (17). Like 20 to 27, they fall into
        /// Other in ToQuantityRoundSettingKindType, which singles out only MachineLoss, Loss and
        /// LaborCost.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "集計係数基礎単価")]
        AggregateCoefficientBasicUnitPrice = 18,
        [System.ComponentModel.DataAnnotations.Display(Name = "集計係数諸雑費基礎単価")]
        AggregateCoefficientSundryBasicUnitPrice = 19,
        /// <summary>
        /// Going by their Display names, 20 to 23 are sundry-expense basic unit prices for labor,
        /// machine, safety measures and security provisions, in that order.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(労務)基礎単価")]
        SundryLaborBasicUnitPrice = 20,
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(機械)基礎単価")]
        SundryMachineBasicUnitPrice = 21,
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(安全対策)基礎単価")]
        SundrySafetyMeasureBasicUnitPrice = 22,
        /// <summary>
        /// The correction kinds 24 to 27 follow 23 without a gap. The values now in use are -1, 0,
        /// 5 to 10 and 12 to 27, so the next new kind needs a number outside that set, such as 28.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費(保安施設)基礎単価")]
        SundrySecurityProvisionBasicUnitPrice = 23,
        /// <summary>CR801</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料費補正")]
        MaterialAdjustmentCorrectionValue = 24,
        /// <summary>CR802</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損料補正")]
        LossAdjustmentCorrectionValue = 25,
        /// <summary>CR803</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "賃料補正")]
        RentalAdjustmentCorrectionValue = 26,
        /// <summary>CR804</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務費補正")]
        LabourCostAdjustmentCorrectionValue = 27,
    }
}
