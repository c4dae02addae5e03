namespace Privizo.Panels.BasicUnitPriceAggregatePanel.ViewModel
{
    /// <summary>
    /// 基礎単価集計の行
    /// </summary>
    public interface IBasicUnitPriceAggregateItemViewModel
    {
    }
}
