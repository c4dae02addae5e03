/*
 * Extension methods translate RoundMethodType to HasuuMarumeType and back, one to one across six
 * rounding methods, so every supported value round-trips; for example, RoundUpOn6 maps to
 * GOSYA_ROKUNYU and back.
 */
using Privizo.Types;
using System;

namespace Privizo.Common
{
    // WebAPIは数値で送るので変換
    public static class HasuuMarumeConverter
    {
        public static HasuuMarumeType ToHasuuMarumeType(this RoundMethodType value)
        {
            switch (value)
            {
                case RoundMethodType.None: return HasuuMarumeType.NONE;
                case RoundMethodType.RoundUpOn5: return HasuuMarumeType.SISYA_GONYU;
                case RoundMethodType.RoundUpOn6: return HasuuMarumeType.GOSYA_ROKUNYU;
                case RoundMethodType.RoundDown: return HasuuMarumeType.KIRI_SUTE;
                case RoundMethodType.RoundUp: return HasuuMarumeType.KIRI_AGE;
                case RoundMethodType.RoundJIS: return HasuuMarumeType.JIS_MARUME;
                // A value outside the six throws NotSupportedException; a new rounding method
                // needs a case in both directions or it fails here.
                default: throw new NotSupportedException();
            }
        }

        public static RoundMethodType ToRoundMethodType(this HasuuMarumeType value)
        {
            switch (value)
            {
                case HasuuMarumeType.NONE: return RoundMethodType.None;
                case HasuuMarumeType.SISYA_GONYU: return RoundMethodType.RoundUpOn5;
                case HasuuMarumeType.GOSYA_ROKUNYU: return RoundMethodType.RoundUpOn6;
                case HasuuMarumeType.KIRI_SUTE: return RoundMethodType.RoundDown;
                case HasuuMarumeType.KIRI_AGE: return RoundMethodType.RoundUp;
                case HasuuMarumeType.JIS_MARUME: return RoundMethodType.RoundJIS;
                // Unlike HasuuEndomeConverter, an unknown value read back also throws instead of
                // falling back to a default.
                default: throw new NotSupportedException();
            }
        }
    }
}
