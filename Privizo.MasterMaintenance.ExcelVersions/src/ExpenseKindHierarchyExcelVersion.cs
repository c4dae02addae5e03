/*
 * Supplies a fixed label to the base constructor. Its record equality never matches a different
 * version record type.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 経費区分階層 2002_経費区分階層
    /// </summary>
    public record ExpenseKindHierarchyExcelVersion : BaseExcelVersion
    {
        private const string name = "2002_経費区分階層";

        public ExpenseKindHierarchyExcelVersion() : base(name)
        {
        }
    }
}
