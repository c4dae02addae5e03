/*
 * Gives the yen digit a price is cut at, on one scale from 0 (none) to 5 (10000 yen), with several
 * alias names for each value so callers using different naming styles share it. Since aliases are
 * the same number, comparisons and switches work on the value, and a larger value is a coarser
 * cutoff: 100 yen (3) is greater than 10 yen (2). Enum.ToString on a value may return any of its
 * aliases.
 */
namespace Privizo.Types
{
    /// <summary>
    /// 円止めの桁
    /// </summary>
    /// <remarks>
    /// Aliases by meaning; 007 Length2/3/4 are digit counts (2 digits = 10 yen). 003 compares the numbers (a larger cutoff is a larger value): None 0, 1 yen 1 ... 10000 yen 5. The master numbers are unknown.
    /// </remarks>
    public enum YenStopLengthType
    {
        /// <summary>
        /// None and Disabled are both 0, the default, so an unset field means no cutoff.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "なし")]
        None = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "なし")]
        Disabled = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "1円")]
        YenStop1 = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "1円")]
        Length1 = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "1円")]
        OneYen = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "1円")]
        yen1 = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "1円")]
        CeilingOnOnes = 1,
        /// <summary>
        /// Length2 here, and Length3 and Length4 below, count digits and not yen: two digits is the
        /// 10-yen step, so Length2 equals Length10 and YenStop10 at 2, while Length100 and Length3
        /// are both 3.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "10円")]
        YenStop10 = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "10円")]
        Length10 = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "10円")]
        TenYen = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "10円")]
        yen10 = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "10円")]
        Length2 = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "100円")]
        YenStop100 = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "100円")]
        Length100 = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "100円")]
        OneHandredYen = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "100円")]
        yen100 = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "100円")]
        Length3 = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "1000円")]
        YenStop1000 = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "1000円")]
        Length1000 = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "1000円")]
        OneThousandYen = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "1000円")]
        yen1000 = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "1000円")]
        Length4 = 4,
        /// <summary>
        /// The 10000-yen step has no digit-count alias, so there is no Length5.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "10000円")]
        YenStop10000 = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "10000円")]
        Length10000 = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "10000円")]
        TenThousandYen = 5,
        [System.ComponentModel.DataAnnotations.Display(Name = "10000円")]
        yen10000 = 5,
    }
}
