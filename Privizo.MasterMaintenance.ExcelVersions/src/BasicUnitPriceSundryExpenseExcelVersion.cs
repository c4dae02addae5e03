/*
 * Ties the 0107_基礎単価諸雑費 template to a version record; constructing one reads its workbook from
 * ExcelTemplates.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 基礎単価諸雑費 0107_基礎単価諸雑費
    /// </summary>
    public record BasicUnitPriceSundryExpenseExcelVersion : BaseExcelVersion
    {
        private const string name = "0107_基礎単価諸雑費";

        public BasicUnitPriceSundryExpenseExcelVersion() : base(name)
        {
        }
    }
}
