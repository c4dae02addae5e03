/*
 * Tracks a unit-price kind's download state; Normal is 0 with a blank label, and the other two
 * show their Japanese labels.
 */
namespace Privizo.Types
{
    /// <summary>
    /// 単価種別のダウンロード状態
    /// </summary>
    public enum UnitPriceKindDownloadStatusType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "")]
        Normal = 0,
        [System.ComponentModel.DataAnnotations.Display(Name = "ダウンロード済")]
        Downloaded = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "更新あり")]
        UpdateRequired = 2,
    }
}
