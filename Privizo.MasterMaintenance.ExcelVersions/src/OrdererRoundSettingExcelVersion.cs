/*
 * Forwards a compile-time label to BaseExcelVersion. This record adds no state, so the base holds
 * everything.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 発注元端数設定 0006_発注元端数設定
    /// </summary>
    public record OrdererRoundSettingExcelVersion : BaseExcelVersion
    {
        private const string name = "0006_発注元端数設定";

        public OrdererRoundSettingExcelVersion() : base(name)
        {
        }
    }
}
