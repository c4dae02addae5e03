/*
 * Passes a compile-time label to BaseExcelVersion. This record declares no other fields or
 * methods.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 歩掛共通表 1008_歩掛共通表
    /// </summary>
    public record YardstickCommonTableExcelVersion : BaseExcelVersion
    {
        private const string name = "1008_歩掛共通表";

        public YardstickCommonTableExcelVersion() : base(name)
        {
        }
    }
}
