/*
 * Forwards one constant label to BaseExcelVersion through a parameterless constructor. This record
 * declares no further members at all.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 機械運転補正 1105_機械運転補正
    /// </summary>
    public record MachineOperationToCorrectionExcelVersion : BaseExcelVersion
    {
        private const string name = "1105_機械運転補正";

        public MachineOperationToCorrectionExcelVersion() : base(name)
        {
        }
    }
}
