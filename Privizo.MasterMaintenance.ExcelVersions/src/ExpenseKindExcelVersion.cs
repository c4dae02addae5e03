/*
 * A record whose only member hands its constant label to BaseExcelVersion when an instance is
 * created.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 経費区分 2003_経費区分
    /// </summary>
    public record ExpenseKindExcelVersion : BaseExcelVersion
    {
        private const string name = "2003_経費区分";

        public ExpenseKindExcelVersion() : base(name)
        {
        }
    }
}
