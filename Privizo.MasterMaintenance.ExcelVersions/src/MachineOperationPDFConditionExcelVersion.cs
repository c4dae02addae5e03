/*
 * A record that gives its fixed label to the base constructor. Because equality includes the
 * runtime type, it differs from other version records.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 機械運転PDF条件 1107_機械運転PDF条件マッピング
    /// </summary>
    public record MachineOperationPDFConditionExcelVersion : BaseExcelVersion
    {
        private const string name = "1107_機械運転PDF条件マッピング";

        public MachineOperationPDFConditionExcelVersion() : base(name)
        {
        }
    }
}
