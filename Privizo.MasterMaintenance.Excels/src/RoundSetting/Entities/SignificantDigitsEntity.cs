/*
 * Significant-digit rule shared by every round-setting row type: an on/off flag, a length and a
 * method. The three elements are stored independently, so length and method are kept even when the
 * flag is off.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 有効数字
    /// </summary>
    public sealed class SignificantDigitsEntity
    {
        public IsSignificantDigitsElement IsSignificantDigits { get; }

        public SignificantDigitsLengthElement SignificantDigitsLength { get; }

        public SignificantDigitsMethodElement SignificantDigitsMethod { get; }

        public SignificantDigitsEntity(IsSignificantDigitsElement isSignificantDigits, SignificantDigitsLengthElement significantDigitsLength, SignificantDigitsMethodElement significantDigitsMethod)
        {
            IsSignificantDigits = isSignificantDigits;
            SignificantDigitsLength = significantDigitsLength;
            SignificantDigitsMethod = significantDigitsMethod;
        }
    }
}
