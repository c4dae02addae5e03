/*
 * A version record that adds no members and passes its constant label straight to
 * BaseExcelVersion.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 経費区分集計 2005_経費区分集計
    /// </summary>
    public record ExpenseKindAggregateExcelVersion : BaseExcelVersion
    {
        private const string name = "2005_経費区分集計";

        public ExpenseKindAggregateExcelVersion() : base(name)
        {
        }
    }
}
