/*
 * One round-setting row for the breakdown, keyed by six category elements (Category00 and
 * Category03 to Category07), carrying three rule groups: yen stop, significant digits and
 * rounding. The sibling row types for yardstick, machine operation, market unit price,
 * construction package and unit price correction hold the same three groups with different
 * category sets.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 内訳の端数設定
    /// </summary>
    public sealed class ClassificationRoundSettingEntity
    {
        public CategoryElement Category00 { get; }

        public CategoryElement Category03 { get; }

        public CategoryElement Category04 { get; }

        public CategoryElement Category05 { get; }

        public CategoryElement Category06 { get; }

        public CategoryElement Category07 { get; }

        public YenStopEntity YenStop { get; }

        public SignificantDigitsEntity SignificantDigits { get; }

        public RoundEntity Round { get; }

        public ClassificationRoundSettingEntity(CategoryElement category00, CategoryElement category03, CategoryElement category04, CategoryElement category05, CategoryElement category06, CategoryElement category07, YenStopEntity yenStop, SignificantDigitsEntity significantDigits, RoundEntity round)
        {
            Category00 = category00;
            Category03 = category03;
            Category04 = category04;
            Category05 = category05;
            Category06 = category06;
            Category07 = category07;
            YenStop = yenStop;
            SignificantDigits = significantDigits;
            Round = round;
        }
    }
}
