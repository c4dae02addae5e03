/*
 * One construction-package round-setting row, keyed by Category00 and Category04, holding
 * yen-stop, significant-digit and rounding groups. All five values are stored as passed; the
 * constructor does not check them for null.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 施工パッケージの端数設定
    /// </summary>
    public sealed class ConstructionPackageRoundSettingEntity
    {
        public CategoryElement Category00 { get; }

        public CategoryElement Category04 { get; }

        public YenStopEntity YenStop { get; }

        public SignificantDigitsEntity SignificantDigits { get; }

        public RoundEntity Round { get; }

        public ConstructionPackageRoundSettingEntity(CategoryElement category00, CategoryElement category04, YenStopEntity yenStop, SignificantDigitsEntity significantDigits, RoundEntity round)
        {
            Category00 = category00;
            Category04 = category04;
            YenStop = yenStop;
            SignificantDigits = significantDigits;
            Round = round;
        }
    }
}
