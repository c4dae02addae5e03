/*
 * A parameterless record that forwards its constant label to the base constructor. It adds nothing
 * beyond that single label.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 現場閉所発注元分類 3004_現場閉所発注元分類
    /// </summary>
    public record SiteClosingCorrectionOrdererCategoryExcelVersion : BaseExcelVersion
    {
        private const string name = "3004_現場閉所発注元分類";

        public SiteClosingCorrectionOrdererCategoryExcelVersion() : base(name)
        {
        }
    }
}
