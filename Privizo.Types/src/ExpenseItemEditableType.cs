using System;

namespace Privizo.Types
{
    /// <summary>
    /// 経費項目の編集対象
    /// </summary>
    [Flags]
    public enum ExpenseItemEditableType
    {
        /// <summary>
        /// なし
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = 0,

        /// <summary>
        /// 経費詳細
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費詳細")]
        ExpenseDetails = 0b_0000_0001,

        /// <summary>
        /// 逆計算
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "逆計算")]
        InverseCalculation = 0b_0000_0010,

    }
}
