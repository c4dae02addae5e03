/*
 * A parameterless record whose only work is passing the compile-time label below to the
 * BaseExcelVersion constructor.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 機械運転経費区分集計 1106_機械運転経費区分集計
    /// </summary>
    public record MachineOperationToExpenseKindAggregateExcelVersion : BaseExcelVersion
    {
        private const string name = "1106_機械運転経費区分集計";

        public MachineOperationToExpenseKindAggregateExcelVersion() : base(name)
        {
        }
    }
}
