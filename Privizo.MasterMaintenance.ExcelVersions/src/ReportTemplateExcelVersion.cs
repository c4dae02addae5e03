/*
 * A parameterless record that gives one constant label to BaseExcelVersion. It holds no state of
 * its own.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 帳票テンプレート 5002_帳票テンプレート
    /// </summary>
    public record ReportTemplateExcelVersion : BaseExcelVersion
    {
        private const string name = "5002_帳票テンプレート";

        public ReportTemplateExcelVersion() : base(name)
        {
        }
    }
}
