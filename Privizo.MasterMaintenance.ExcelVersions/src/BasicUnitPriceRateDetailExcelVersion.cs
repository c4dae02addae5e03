/*
 * Version record for the 0106_基礎単価率詳細 template, whose workbook is read from ExcelTemplates when an
 * instance is created.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 基礎単価率詳細 0106_基礎単価率詳細
    /// </summary>
    public record BasicUnitPriceRateDetailExcelVersion : BaseExcelVersion
    {
        private const string name = "0106_基礎単価率詳細";

        public BasicUnitPriceRateDetailExcelVersion() : base(name)
        {
        }
    }
}
