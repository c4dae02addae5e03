/*
 * Ties the 0109_基礎単価集計分類 template to a version record; constructing one reads its workbook from
 * ExcelTemplates.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 基礎単価集計分類 0109_基礎単価集計分類
    /// </summary>
    public record BasicUnitPriceAggregateExcelVersion : BaseExcelVersion
    {
        private const string name = "0109_基礎単価集計分類";

        public BasicUnitPriceAggregateExcelVersion() : base(name)
        {
        }
    }
}
