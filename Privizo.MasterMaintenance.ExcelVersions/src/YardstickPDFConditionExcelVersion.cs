/*
 * Builds the version label for the sheet that maps yardsticks to PDF conditions.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 歩掛PDF条件  1007_歩掛PDF条件マッピング
    /// </summary>
    public record YardstickPDFConditionExcelVersion : BaseExcelVersion
    {
        new private const string name = "1007_歩掛PDF条件マッピング";

        /// <summary>
        /// Every instance hands the base this one name.
        /// </summary>
        public YardstickPDFConditionExcelVersion() : base(name)
        {
        }
    }
}
