/*
 * Wraps market-unit-price round-setting rows as an array; the property is read-only, but array
 * elements can still be replaced.
 */
namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 市場単価
    /// </summary>
    public sealed class MarketUnitPriceEntity
    {
        public MarketUnitPriceRoundSettingEntity[] RoundSettings { get; }

        public MarketUnitPriceEntity(MarketUnitPriceRoundSettingEntity[] roundSettings)
        {
            RoundSettings = roundSettings;
        }
    }
}
