/*
 * A parameterless record that passes one fixed label to the base. Record equality keeps it
 * distinct from other version types.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 経費区分分類 2001_経費区分分類
    /// </summary>
    public record ExpenseKindCategoryExcelVersion : BaseExcelVersion
    {
        private const string name = "2001_経費区分分類";

        public ExpenseKindCategoryExcelVersion() : base(name)
        {
        }
    }
}
