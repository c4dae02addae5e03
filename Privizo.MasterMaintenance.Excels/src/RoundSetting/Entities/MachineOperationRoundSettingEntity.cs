/*
 * One machine-operation rate-table round-setting row, keyed by five category elements (Category00,
 * 02, 03, 07 and 08), the widest key set after the breakdown row. It holds the same yen-stop,
 * significant-digit and rounding groups as the other row types, all stored as passed and exposed
 * read-only.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 機械運転単価表の端数設定
    /// </summary>
    public sealed class MachineOperationRoundSettingEntity
    {
        public CategoryElement Category00 { get; }

        public CategoryElement Category02 { get; }

        public CategoryElement Category03 { get; }

        public CategoryElement Category07 { get; }

        public CategoryElement Category08 { get; }

        public YenStopEntity YenStop { get; }

        public SignificantDigitsEntity SignificantDigits { get; }

        public RoundEntity Round { get; }

        public MachineOperationRoundSettingEntity(CategoryElement category00, CategoryElement category02, CategoryElement category03, CategoryElement category07, CategoryElement category08, YenStopEntity yenStop, SignificantDigitsEntity significantDigits, RoundEntity round)
        {
            Category00 = category00;
            Category02 = category02;
            Category03 = category03;
            Category07 = category07;
            Category08 = category08;
            YenStop = yenStop;
            SignificantDigits = significantDigits;
            Round = round;
        }
    }
}
