/*
 * Forwards a fixed label to BaseExcelVersion, with no other members on this record.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 端数設定 0005_端数設定
    /// </summary>
    public record RoundSettingExcelVersion : BaseExcelVersion
    {
        private const string name = "0005_端数設定";

        public RoundSettingExcelVersion() : base(name)
        {
        }
    }
}
