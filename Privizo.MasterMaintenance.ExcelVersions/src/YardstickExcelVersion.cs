/*
 * Builds a version label for the yardstick sheet, and every instance carries the same name.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 歩掛 1004_歩掛
    /// </summary>
    public record YardstickExcelVersion : BaseExcelVersion
    {
        new private const string name = "1004_歩掛";

        public YardstickExcelVersion() : base(name)
        {
        }
    }
}
