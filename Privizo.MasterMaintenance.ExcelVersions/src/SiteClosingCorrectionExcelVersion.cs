/*
 * Passes one compile-time label to the BaseExcelVersion constructor. This record declares no
 * additional state.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 現場閉所補正 3005_現場閉所補正
    /// </summary>
    public record SiteClosingCorrectionExcelVersion : BaseExcelVersion
    {
        private const string name = "3005_現場閉所補正";

        public SiteClosingCorrectionExcelVersion() : base(name)
        {
        }
    }
}
