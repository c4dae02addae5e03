/*
 * The rounding methods offered by the rounding settings (HasuuMarumeType) and the yen positions
 * that an amount is stopped at (HasuuEndomeType); HasuuMarumeConverter and HasuuEndomeConverter
 * turn them into the round settings' RoundMethodType and YenStopLengthType and back.
 */
using System.ComponentModel.DataAnnotations;

namespace Privizo.Common
{
    /// <summary>
    /// 端数の丸め方
    /// </summary>
    public enum HasuuMarumeType
    {
        [Display(Name = "なし")]
        NONE,
        [Display(Name = "四捨五入")]
        SISYA_GONYU,
        [Display(Name = "五捨六入")]
        GOSYA_ROKUNYU,
        [Display(Name = "切捨")]
        KIRI_SUTE,
        [Display(Name = "切上")]
        KIRI_AGE,
        [Display(Name = "JIS丸め")]
        JIS_MARUME,
    }

    /// <summary>
    /// 円止めの位置
    /// </summary>
    public enum HasuuEndomeType
    {
        [Display(Name = "1円")]
        ICHIEN,
        [Display(Name = "10円")]
        JYUEN,
        [Display(Name = "100円")]
        HYAKUEN,
        [Display(Name = "1000円")]
        SENEN,
        [Display(Name = "10000円")]
        ICHIMANEN,
    }
}
