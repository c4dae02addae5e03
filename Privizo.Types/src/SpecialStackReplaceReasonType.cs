/*
 * Gives the reason a special stack entry was replaced, with display text for each. Values 0 to 5
 * are distinct, and QuantityChanged (0) is the default, so an unset reason reads as 数量変更.
 */
namespace Privizo.Types
{
    /// <summary>
    /// 特別積上げの置換理由
    /// </summary>
    public enum SpecialStackReplaceReasonType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "数量変更")]
        QuantityChanged = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "単価変更")]
        UnitPriceChanged = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "算定数量変更")]
        SurveyQuantityChanged = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "算定単価変更")]
        SurveyUnitPriceChanged = 3,
        [System.ComponentModel.DataAnnotations.Display(Name = "影響")]
        Effect = 4,
        [System.ComponentModel.DataAnnotations.Display(Name = "操作")]
        Operation = 5,
    }
}
