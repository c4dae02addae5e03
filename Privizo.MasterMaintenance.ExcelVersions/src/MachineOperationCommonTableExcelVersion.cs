/*
 * A version record with a parameterless constructor that passes a fixed label to BaseExcelVersion.
 * No other members are declared.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 機械運転共通表 1108_機械運転共通表
    /// </summary>
    public record MachineOperationCommonTableExcelVersion : BaseExcelVersion
    {
        private const string name = "1108_機械運転共通表";

        public MachineOperationCommonTableExcelVersion() : base(name)
        {
        }
    }
}
