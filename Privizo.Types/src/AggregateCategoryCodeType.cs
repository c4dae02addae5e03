namespace Privizo.Types
{
    /// <summary>
    /// 集計分類コード
    /// </summary>
    public enum AggregateCategoryCodeType
    {
        /// <summary>
        /// 賃料（機械）コード
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "賃料（機械）", GroupName = "0", Description = "KDSLAGG000000001")]
        RentMachine,

        /// <summary>
        /// 労務コード
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "労務", GroupName = "13", Description = "KDSLAGG000000002")]
        Labor,

        /// <summary>
        /// 材料コード
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "材料", GroupName = "0", Description = "KDSLAGG000000003")]
        Material,

        /// <summary>
        /// 賃料（材料）コード
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "賃料（材料）", GroupName = "0", Description = "KDSLAGG000000004")]
        RentMaterial,

        /// <summary>
        /// 損料（時間当り）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損料（時間当り）", GroupName = "1", Description = "KDSLAGG000000005")]
        LossHour,

        /// <summary>
        /// 市場単価コード
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "市場単価", GroupName = "0", Description = "KDSLAGG000000006")]
        MarketUnitPrice,

        /// <summary>
        /// 土木工事標準単価コード
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "土木工事標準単価", GroupName = "0", Description = "KDSLAGG000000007")]
        CivilEngineeringStandardUnitPrice,

        /// <summary>
        /// A材コード
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "A材", GroupName = "0", Description = "KDSLAGG000000008")]
        AMaterial,

        /// <summary>
        /// 経費コード
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費", GroupName = "0", Description = "KDSLAGG000000009")]
        Expense,

        /// <summary>
        /// 複合単価コード
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "複合単価", GroupName = "0", Description = "KDSLAGG000000010")]
        CompoundUnitPrice,

        /// <summary>
        /// 損耗費
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損耗費", GroupName = "12", Description = "KDSLAGG000000011")]
        WearLoss,

        /// <summary>
        /// 損料（日当り）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "損料（日当り）", GroupName = "2", Description = "KDSLAGG000000012")]
        LossDay,
    }
}
