/*
 * Holds rounding settings for a correction code under a correction year, month and revision, as
 * eight int values in three groups: YenStop, SignificantDigits and Round.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class CorrectionRoundSettingDBEntity : CommonColumnDBEntity
    {
        public string CorrectionYear { get; set; }

        public string CorrectionMonth { get; set; }

        public short CorrectionRevision { get; set; }

        public string CorrectionCode { get; set; }
        /// <summary>
        /// An int, not a bool, like IsSignificantDigits, so values besides 0 and 1 fit.
        /// </summary>
        public int IsYenStop { get; set; }
        public int YenStopLength { get; set; }
        public int YenStopMethod { get; set; }
        public int IsSignificantDigits { get; set; }
        public int SignificantDigitsLength { get; set; }
        public int SignificantDigitsMethod { get; set; }
        public int RoundLength { get; set; }
        public int RoundMethod { get; set; }

        /// <summary>
        /// Leaves strings null and ints 0 and runs the base parameterless constructor; values then
        /// come through the setters.
        /// </summary>
        public CorrectionRoundSettingDBEntity() { }
        /// <summary>
        /// Copies each argument into its same-named property and hands enabled, updateUserCode and
        /// updateTimestamp to the base constructor; the eight ints share one type, so swapped
        /// arguments still compile.
        /// </summary>
        public CorrectionRoundSettingDBEntity(string correctionYear, string correctionMonth, short correctionRevision, string correctionCode, int isYenStop, int yenStopLength, int yenStopMethod, int isSignificantDigits, int significantDigitsLength, int significantDigitsMethod, int roundLength, int roundMethod, bool enabled, int updateUserCode, DateTime updateTimestamp) : base(enabled, updateUserCode, updateTimestamp)
        {
            this.CorrectionYear = correctionYear;
            this.CorrectionMonth = correctionMonth;
            this.CorrectionRevision = correctionRevision;
            this.CorrectionCode = correctionCode;
            this.IsYenStop = isYenStop;
            this.YenStopLength = yenStopLength;
            this.YenStopMethod = yenStopMethod;
            this.IsSignificantDigits = isSignificantDigits;
            this.SignificantDigitsLength = significantDigitsLength;
            this.SignificantDigitsMethod = significantDigitsMethod;
            this.RoundLength = roundLength;
            this.RoundMethod = roundMethod;
        }
    }
}
