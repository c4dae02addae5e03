namespace Privizo.Types
{
    /// <summary>
    /// 代価表の規格の優先種類
    /// </summary>
    /// <remarks>
    /// Only SpecificStandard is used by callers; None is the default.
    /// </remarks>
    public enum PriceTableStandardPriorityType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        None = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "特定規格")]
        SpecificStandard = 1,
    }
}
