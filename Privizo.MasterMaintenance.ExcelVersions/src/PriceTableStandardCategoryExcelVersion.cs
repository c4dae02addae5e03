/*
 * Supplies the base constructor with a constant label. Every instance of this record carries the
 * same label.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 代価表基準分類 1002_代価表基準分類
    /// </summary>
    public record PriceTableStandardCategoryExcelVersion : BaseExcelVersion
    {
        private const string name = "1002_代価表基準分類";

        public PriceTableStandardCategoryExcelVersion() : base(name)
        {
        }
    }
}
