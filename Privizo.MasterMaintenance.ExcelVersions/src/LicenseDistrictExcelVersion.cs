/*
 * A parameterless record that forwards its constant label to BaseExcelVersion and declares nothing
 * besides it.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// ライセンス地域 0002_ライセンス地域
    /// </summary>
    public record LicenseDistrictExcelVersion : BaseExcelVersion
    {
        private const string name = "0002_ライセンス地域";

        public LicenseDistrictExcelVersion() : base(name)
        {
        }
    }
}
