/*
 * Passes its fixed label to the base constructor and declares nothing else.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 帳票 5003_帳票
    /// </summary>
    public record ReportExcelVersion : BaseExcelVersion
    {
        private const string name = "5003_帳票";

        public ReportExcelVersion() : base(name)
        {
        }
    }
}
