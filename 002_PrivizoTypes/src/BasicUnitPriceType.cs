namespace Privizo.Types
{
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
    }
}
