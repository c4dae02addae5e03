/*
 * A record that forwards one compile-time label to BaseExcelVersion and adds no members.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 帳票分類 5001_帳票分類
    /// </summary>
    public record ReportCategoryExcelVersion : BaseExcelVersion
    {
        private const string name = "5001_帳票分類";

        public ReportCategoryExcelVersion() : base(name)
        {
        }
    }
}
