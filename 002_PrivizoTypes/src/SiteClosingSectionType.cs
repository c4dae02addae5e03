namespace Privizo.Types
{
    /// <summary>
    /// 週休二日の区分
    /// </summary>
    public enum SiteClosingSectionType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "通常")]
        Normal = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "変更")]
        Change = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "民間工事")]
        PrivateConstruction = 2,
    }
}
