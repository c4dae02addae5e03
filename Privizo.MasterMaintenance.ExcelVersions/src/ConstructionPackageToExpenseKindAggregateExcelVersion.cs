/*
 * A record that passes one constant label to BaseExcelVersion. Record equality also compares
 * runtime type, so it never equals another version record.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 施工パッケージ経費区分集計 1206_施工パッケージ経費区分集計
    /// </summary>
    public record ConstructionPackageToExpenseKindAggregateExcelVersion : BaseExcelVersion
    {
        private const string name = "1206_施工パッケージ経費区分集計";

        public ConstructionPackageToExpenseKindAggregateExcelVersion() : base(name)
        {
        }
    }
}
