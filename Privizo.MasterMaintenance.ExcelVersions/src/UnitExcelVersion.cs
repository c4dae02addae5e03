/*
 * Hands one constant label to BaseExcelVersion and adds no members.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 単位 0001_単位
    /// </summary>
    public record UnitExcelVersion : BaseExcelVersion
    {
        private const string name = "0001_単位";

        public UnitExcelVersion() : base(name)
        {
        }
    }
}
