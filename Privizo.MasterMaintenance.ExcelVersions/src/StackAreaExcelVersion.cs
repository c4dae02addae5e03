/*
 * Supplies a fixed label to BaseExcelVersion and declares no further members.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 積上領域 4002_積上領域
    /// </summary>
    public record StackAreaExcelVersion : BaseExcelVersion
    {
        private const string name = "4002_積上領域";

        public StackAreaExcelVersion() : base(name)
        {
        }
    }
}
