/*
 * Carries one rounding setting for a correction, keyed by year, month, revision and correction
 * code; it is either built empty and filled through setters, or in one step with the enabled flag,
 * updating user and timestamp handed to the CommonColumnEntity base constructor.
 */
using System;

namespace Privizo.WebAPI.Entities.Corrections
{
    /// <summary>
    /// 補正端数処理設定エンティティ
    /// </summary>
    public class CorrectionRoundSettingEntity : CommonColumnEntity
    {
        /// <summary>
        /// Lets an instance be created first and filled through its setters afterwards, as object
        /// initializers do.
        /// </summary>
        public CorrectionRoundSettingEntity()
        {

        }

        /// <summary>
        /// The base constructor runs before this body, so the common columns are set before these
        /// twelve properties.
        /// </summary>
        public CorrectionRoundSettingEntity(string correctionYear, string correctionMonth, short correctionRevision, string correctionCode, int isYenStop, int yenStopLength, int yenStopMethod, int isSignificantDigits, int significantDigitsLength, int significantDigitsMethod, int roundLength, int roundMethod, bool enabled, int updateUserCode, DateTime updateTimestamp) : base(enabled, updateUserCode, updateTimestamp)
        {
            CorrectionYear = correctionYear;
            CorrectionMonth = correctionMonth;
            CorrectionRevision = correctionRevision;
            CorrectionCode = correctionCode;
            // The flags are ints, not bools, and are stored exactly as passed, with no range
            // check.
            IsYenStop = isYenStop;
            YenStopLength = yenStopLength;
            YenStopMethod = yenStopMethod;
            IsSignificantDigits = isSignificantDigits;
            SignificantDigitsLength = significantDigitsLength;
            SignificantDigitsMethod = significantDigitsMethod;
            // Round length and method are copied as given, with no check against the other
            // rounding settings.
            RoundLength = roundLength;
            RoundMethod = roundMethod;
        }

        // 補正年
        public string CorrectionYear { get; set; }

        // 補正月
        public string CorrectionMonth { get; set; }

        // 補正改訂回数
        public short CorrectionRevision { get; set; }

        // 補正コード
        public string CorrectionCode { get; set; }

        // 位取切り捨てフラグ
        public int IsYenStop { get; set; }

        // 位取切り捨て桁
        public int YenStopLength { get; set; }

        // 位取切り捨て方式
        public int YenStopMethod { get; set; }

        // 有効数字使用フラグ
        public int IsSignificantDigits { get; set; }

        // 有効数字桁
        public int SignificantDigitsLength { get; set; }

        // 有効数字方式
        public int SignificantDigitsMethod { get; set; }

        // 四捨五入桁
        public int RoundLength { get; set; }

        // 四捨五入方式
        public int RoundMethod { get; set; }
    }
}
