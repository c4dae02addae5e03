/*
 * Passes its constant label to BaseExcelVersion and adds no fields or methods of its own.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 機械運転 1104_機械運転
    /// </summary>
    public record MachineOperationExcelVersion : BaseExcelVersion
    {
        private const string name = "1104_機械運転";

        public MachineOperationExcelVersion() : base(name)
        {
        }
    }
}
