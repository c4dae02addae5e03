namespace Privizo.Panels.BasicUnitPriceAggregatePanel.View
{
    /// <summary>
    /// 集計範囲 (the tab index)
    /// </summary>
    public enum AggregateRangeTabType
    {
        All,
        LowerSelectedStack,
    }
}
