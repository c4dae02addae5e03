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

        // Members added for the callers of 003/007/008/011/013 (see the gap list); aliases share the value, the other numbers are new.
        /// <summary>None の別名（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        Empty = None,
        /// <summary>ExpenseDetails の別名（013: 詳細）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "経費詳細")]
        Detailed = ExpenseDetails,
        /// <summary>013: 書式</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "書式")]
        Format = 0b_0000_0100,
    }
}
