/*
 * A record whose parameterless constructor passes the constant label to BaseExcelVersion. No other
 * state is declared on it.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 内訳経費区分集計 2007_内訳経費区分集計
    /// </summary>
    public record DetailToExpenseKindAggregateExcelVersion : BaseExcelVersion
    {
        private const string name = "2007_内訳経費区分集計";

        public DetailToExpenseKindAggregateExcelVersion() : base(name)
        {
        }
    }
}
