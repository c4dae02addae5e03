namespace Privizo.Types
{
    /// <summary>
    /// 現場閉所区分
    /// </summary>
    /// <remarks>
    /// 0 and 1 are what 013 SiteClosingCorrectionExcel writes (通常 = 0, 交替制 = 1); PrivateConstruction follows.
    /// </remarks>
    public enum SiteClosingSectionType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "通常")]
        Normal = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "交替制")]
        Change = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "民間工事")]
        PrivateConstruction = 2,
    }
}
