/*
 * One market-unit-price round-setting row, keyed by Category00 and Category07, holding yen-stop,
 * significant-digit and rounding groups that are stored as passed and exposed read-only. It
 * mirrors the construction-package row except for the second category.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 市場単価の端数設定
    /// </summary>
    public sealed class MarketUnitPriceRoundSettingEntity
    {
        public CategoryElement Category00 { get; }

        public CategoryElement Category07 { get; }

        public YenStopEntity YenStop { get; }

        public SignificantDigitsEntity SignificantDigits { get; }

        public RoundEntity Round { get; }

        public MarketUnitPriceRoundSettingEntity(CategoryElement category00, CategoryElement category07, YenStopEntity yenStop, SignificantDigitsEntity significantDigits, RoundEntity round)
        {
            Category00 = category00;
            Category07 = category07;
            YenStop = yenStop;
            SignificantDigits = significantDigits;
            Round = round;
        }
    }
}
