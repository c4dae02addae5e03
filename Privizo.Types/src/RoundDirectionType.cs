/*
 * Sets the rounding direction for negative values. Plus/PlusDirection and Minus/MinusDirection are
 * alias pairs sharing value and display text, so only two states exist.
 */
namespace Privizo.Types
{
    /// <summary>
    /// マイナス値の端数処理方向
    /// </summary>
    public enum RoundDirectionType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "プラス計算")]
        Plus = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "プラス計算")]
        PlusDirection = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "マイナス計算")]
        Minus = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "マイナス計算")]
        MinusDirection = 1,
    }
}
