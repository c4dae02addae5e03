/*
 * Version record for the 0103_基礎単価 template, read from ExcelTemplates when an instance is created.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 基礎単価 0103_基礎単価
    /// </summary>
    public record BasicUnitPriceExcelVersion : BaseExcelVersion
    {
        private const string name = "0103_基礎単価";

        public BasicUnitPriceExcelVersion() : base(name)
        {
        }
    }
}
