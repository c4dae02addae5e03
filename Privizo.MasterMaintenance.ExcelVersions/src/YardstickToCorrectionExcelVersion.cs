/*
 * Builds the version label for the yardstick correction sheet.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 歩掛補正 1005_歩掛補正
    /// </summary>
    public record YardstickToCorrectionExcelVersion : BaseExcelVersion
    {
        /// <summary>
        /// Private and constant, so the label cannot be given another sheet name.
        /// </summary>
        new private const string name = "1005_歩掛補正";

        public YardstickToCorrectionExcelVersion() : base(name)
        {
        }
    }
}
