/*
 * Names the rounding methods with their display text, and gives many spellings of one method the
 * same value and the same display name. Because aliases are equal, comparing against any spelling
 * gives the same result. Which name ToString or Enum.GetName returns among equal members is not
 * defined, but the shared display name keeps the shown text the same whichever alias reflection
 * picks. Values 6 to 10 are the 左から forms of Round through RoundJIS in the same order, so each is
 * its plain value plus 5; for example RoundDown 3 gives Left_Round_Down 8.
 */
namespace Privizo.Types
{
    /// <summary>
    /// 端数処理方法
    /// </summary>
    /// <remarks>
    /// Every part spells the methods its own way; the spellings of one method are aliases (same value).
    /// Numbers are unknown in the master data: they follow the order of 009 PartialFormula (None 0, Round 1, Round56 2, RoundDown 3, RoundUp 4, RoundJIS 5, then the Left_ variants 6-10).
    /// </remarks>
    public enum RoundMethodType
    {
        /// <summary>
        /// None, ROUNDMETHOD_NONE and Disabled are all 0, the value of an unset field, so an unset
        /// method reads as なし.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "なし")]
        None = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "なし")]
        ROUNDMETHOD_NONE = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "なし")]
        Disabled = 0,
        /// <summary>
        /// Six names equal 1 and are shown as 四捨五入, RoundUpOn5 among them. A switch may use only
        /// one of them as a case label.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "四捨五入")]
        Round = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "四捨五入")]
        ROUNDMETHOD_ROUND = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "四捨五入")]
        HalfUp = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "四捨五入")]
        RoundOff = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "四捨五入")]
        Rounding = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "四捨五入")]
        RoundUpOn5 = 1,
        /// <summary>
        /// HalfDown is 2 and is shown as 五捨六入, not as a spelling of Round (1). Code that matches on
        /// names must treat it as Round56.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "五捨六入")]
        Round56 = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "五捨六入")]
        ROUNDMETHOD_ROUND56 = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "五捨六入")]
        RoundUpOn6 = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "五捨六入")]
        HalfDown = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "五捨六入")]
        FiveSixUp = 2,
        /// <summary>
        /// RoundDown has six spellings at 3, including Floor and TruncateFractions, all shown as
        /// 切捨.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "切捨")]
        RoundDown = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "切捨")]
        ROUNDMETHOD_ROUNDDOWN = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "切捨")]
        Round_Down = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "切捨")]
        Down = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "切捨")]
        Floor = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "切捨")]
        TruncateFractions = 3,
        /// <summary>
        /// RoundUp has five spellings at 4, including Ceiling and Up, all shown as 切上.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "切上")]
        RoundUp = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "切上")]
        ROUNDMETHOD_ROUNDUP = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "切上")]
        Round_Up = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "切上")]
        Up = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "切上")]
        Ceiling = 4,
        /// <summary>
        /// Bankers, Banker and BankersRounding are aliases of RoundJIS (5) and carry its JIS丸め
        /// display text.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "JIS丸め")]
        RoundJIS = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "JIS丸め")]
        ROUNDMETHOD_ROUNDJIS = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "JIS丸め")]
        Rounded_JIS = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "JIS丸め")]
        Bankers = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "JIS丸め")]
        Banker = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "JIS丸め")]
        BankersRounding = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "左から四捨五入")]
        Left_Round = 6,
        [System.ComponentModel.DataAnnotations.Display(Name = "左から四捨五入")]
        ROUNDMETHOD_LEFTROUND = 6,
        [System.ComponentModel.DataAnnotations.Display(Name = "左から五捨六入")]
        Left_Round56 = 7,
        [System.ComponentModel.DataAnnotations.Display(Name = "左から五捨六入")]
        ROUNDMETHOD_LEFTROUND56 = 7,
        [System.ComponentModel.DataAnnotations.Display(Name = "左から切捨")]
        Left_Round_Down = 8,
        [System.ComponentModel.DataAnnotations.Display(Name = "左から切捨")]
        ROUNDMETHOD_LEFTROUNDDOWN = 8,
        [System.ComponentModel.DataAnnotations.Display(Name = "左から切上")]
        Left_Round_Up = 9,
        [System.ComponentModel.DataAnnotations.Display(Name = "左から切上")]
        ROUNDMETHOD_LEFTROUNDUP = 9,
        /// <summary>
        /// Left_Rounded_JIS (10) ends the 左から block. The next two values, 11 and 12, have no alias.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "左からJIS丸め")]
        Left_Rounded_JIS = 10,
        [System.ComponentModel.DataAnnotations.Display(Name = "左からJIS丸め")]
        ROUNDMETHOD_LEFTROUNDJIS = 10,
        /// <summary>意味不明（003 StackEntity の BigDecimalGm.RoundDownM）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "切捨(M)")]
        Round_Down_M = 11,
        /// <summary>意味不明（013）</summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "七捨八入？")]
        Shichiji = 12,
    }
}
