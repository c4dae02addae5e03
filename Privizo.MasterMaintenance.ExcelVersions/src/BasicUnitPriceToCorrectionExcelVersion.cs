/*
 * Version record for the 0104_基礎単価補正 template, whose workbook is read from ExcelTemplates when an
 * instance is created.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 基礎単価補正 0104_基礎単価補正
    /// </summary>
    public record BasicUnitPriceToCorrectionExcelVersion : BaseExcelVersion
    {
        private const string name = "0104_基礎単価補正";

        public BasicUnitPriceToCorrectionExcelVersion() : base(name)
        {
        }
    }
}
