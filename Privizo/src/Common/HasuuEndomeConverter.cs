/*
 * Extension methods map YenStopLengthType to HasuuEndomeType and back, one cutoff unit per value;
 * for example, YenStop100 maps to HYAKUEN and HYAKUEN maps back to YenStop100.
 */
using System;
using Privizo.Types;

namespace Privizo.Common
{
    // WebAPIは数値で送るので変換
    public static class HasuuEndomeConverter
    {
        public static HasuuEndomeType ToHasuuEndomeType(this YenStopLengthType value)
        {
            switch (value)
            {
                case YenStopLengthType.YenStop1: return HasuuEndomeType.ICHIEN;
                case YenStopLengthType.YenStop10: return HasuuEndomeType.JYUEN;
                case YenStopLengthType.YenStop100: return HasuuEndomeType.HYAKUEN;
                case YenStopLengthType.YenStop1000: return HasuuEndomeType.SENEN;
                case YenStopLengthType.YenStop10000: return HasuuEndomeType.ICHIMANEN;
                // Any other value, None included, throws NotSupportedException, so an unset cutoff
                // must not reach this conversion.
                default: throw new NotSupportedException();
            }
        }

        public static YenStopLengthType ToYenStopLengthType(this HasuuEndomeType value)
        {
            switch (value)
            {
                case HasuuEndomeType.ICHIEN: return YenStopLengthType.YenStop1;
                case HasuuEndomeType.JYUEN: return YenStopLengthType.YenStop10;
                case HasuuEndomeType.HYAKUEN: return YenStopLengthType.YenStop100;
                case HasuuEndomeType.SENEN: return YenStopLengthType.YenStop1000;
                case HasuuEndomeType.ICHIMANEN: return YenStopLengthType.YenStop10000;
                // Unlike the outbound direction, an unrecognised value read back becomes None
                // instead of throwing.
                default: return YenStopLengthType.None;
            }
        }
    }
}
