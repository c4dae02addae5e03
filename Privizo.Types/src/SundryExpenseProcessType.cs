/*
 * Lists the ways a sundry-expense row is processed, numbered 0 to 14, each with a Japanese label
 * read through its Display attribute.
 */
namespace Privizo.Types
{
    /// <summary>
    /// 諸雑費処理種別
    /// </summary>
    /// <remarks>
    /// Numbers are unknown; None is 0 and the rest follow the order the callers imply.
    /// </remarks>
    public enum SundryExpenseProcessType
    {
        /// <summary>
        /// 0 has an empty label, so an unset field shows blank.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "率")]
        Rate = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "率＋まるめ")]
        RateRound = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "まるめ")]
        Round = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "諸雑費率")]
        SundryExpenseRate = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "率計算")]
        CalcRateKind = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "まるめ種別")]
        RoundKind = 6,
        [System.ComponentModel.DataAnnotations.Display(Name = "前計算")]
        BeforeCalc = 7,
        [System.ComponentModel.DataAnnotations.Display(Name = "料金計算型(経費)")]
        Cost = 8,
        /// <summary>
        /// Expense and the alias 単価 below both hold 9, so they are one value; Enum.ToString on 9
        /// may give either name, and a switch can list only one of them.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費")]
        Expense = 9,
        /// <summary>Expense の別名（008 StackTextBoxBehavior: 単価を持つ諸経費行）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費")]
        単価 = Expense,
        [System.ComponentModel.DataAnnotations.Display(Name = "機器率")]
        EquipmentRate = 10,
        [System.ComponentModel.DataAnnotations.Display(Name = "材料率")]
        MaterialRate = 11,
        /// <summary>
        /// Multi and MultiGeneralAdmAndProfit are separate values, 12 and 13, though both labels
        /// start with 複数.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "複数")]
        Multi = 12,
        [System.ComponentModel.DataAnnotations.Display(Name = "複数(一般管理費等)")]
        MultiGeneralAdmAndProfit = 13,
        [System.ComponentModel.DataAnnotations.Display(Name = "端数回収")]
        RecoverFractionMachining = 14,
    }
}
