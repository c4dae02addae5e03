/*
 * Tells which screen a report setting belongs to: construction (0, the default) or the basic unit
 * price aggregate (1).
 */
namespace Privizo.Types
{
    /// <summary>
    /// 帳票設定の画面種類
    /// </summary>
    public enum ReportSettingViewType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "工事")]
        Construction = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "基礎単価集計")]
        BasicUnitPriceAggregate = 1,
    }
}
