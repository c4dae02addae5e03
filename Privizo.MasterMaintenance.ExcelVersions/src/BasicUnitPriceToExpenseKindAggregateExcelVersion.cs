/*
 * Ties the 0105_基礎単価経費区分集計 template to a version record; constructing one reads its workbook from
 * the ExcelTemplates folder.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 基礎単価経費区分集計 0105_基礎単価経費区分集計
    /// </summary>
    public record BasicUnitPriceToExpenseKindAggregateExcelVersion : BaseExcelVersion
    {
        private const string name = "0105_基礎単価経費区分集計";

        public BasicUnitPriceToExpenseKindAggregateExcelVersion() : base(name)
        {
        }
    }
}
