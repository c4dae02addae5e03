/*
 * Ties the 0102_基礎単価階層 template to a version record; constructing one reads its workbook from
 * ExcelTemplates.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 基礎単価階層 0102_基礎単価階層
    /// </summary>
    public record BasicUnitPriceHierarchyExcelVersion : BaseExcelVersion
    {
        private const string name = "0102_基礎単価階層";

        public BasicUnitPriceHierarchyExcelVersion() : base(name)
        {
        }
    }
}
