/*
 * Passes a constant label to the BaseExcelVersion constructor. This record holds no further state
 * or logic of its own.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 経費区分共通表 2004_経費区分共通表
    /// </summary>
    public record ExpenseKindCommonTableExcelVersion : BaseExcelVersion
    {
        private const string name = "2004_経費区分共通表";

        public ExpenseKindCommonTableExcelVersion() : base(name)
        {
        }
    }
}
