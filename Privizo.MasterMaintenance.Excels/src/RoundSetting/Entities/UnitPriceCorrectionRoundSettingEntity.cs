/*
 * Unit-price-correction round-setting row, the narrowest row type: a single Category00 key plus
 * the yen-stop, significant-digit and rounding groups, all stored as passed and exposed read-only.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 単価補正の端数設定
    /// </summary>
    public sealed class UnitPriceCorrectionRoundSettingEntity
    {
        public CategoryElement Category00 { get; }

        public YenStopEntity YenStop { get; }

        public SignificantDigitsEntity SignificantDigits { get; }

        public RoundEntity Round { get; }

        public UnitPriceCorrectionRoundSettingEntity(CategoryElement category00, YenStopEntity yenStop, SignificantDigitsEntity significantDigits, RoundEntity round)
        {
            Category00 = category00;
            YenStop = yenStop;
            SignificantDigits = significantDigits;
            Round = round;
        }
    }
}
