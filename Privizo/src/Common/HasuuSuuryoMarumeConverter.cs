/*
 * Extension methods translate RoundMethodType to HasuuSuuryoMarumeType and back for only four
 * methods: None, RoundUpOn5, RoundDown and RoundUp.
 */
using System;
using Privizo.Types;

namespace Privizo.Common
{
    public static class HasuuSuuryoMarumeConverter
    {
        public static HasuuSuuryoMarumeType ToHasuuSuuryoMarumeType(this RoundMethodType value)
        {
            switch (value)
            {
                case RoundMethodType.None: return HasuuSuuryoMarumeType.NONE;
                case RoundMethodType.RoundUpOn5: return HasuuSuuryoMarumeType.SISYA_GONYU;
                case RoundMethodType.RoundDown: return HasuuSuuryoMarumeType.KIRI_SUTE;
                case RoundMethodType.RoundUp: return HasuuSuuryoMarumeType.KIRI_AGE;
                // RoundUpOn6 and RoundJIS, which HasuuMarumeConverter accepts, throw
                // NotSupportedException here, so a setting must be limited to the four before
                // conversion.
                default: throw new NotSupportedException();
            }
        }

        public static RoundMethodType ToRoundMethodType(this HasuuSuuryoMarumeType value)
        {
            switch (value)
            {
                case HasuuSuuryoMarumeType.NONE: return RoundMethodType.None;
                case HasuuSuuryoMarumeType.SISYA_GONYU: return RoundMethodType.RoundUpOn5;
                case HasuuSuuryoMarumeType.KIRI_SUTE: return RoundMethodType.RoundDown;
                case HasuuSuuryoMarumeType.KIRI_AGE: return RoundMethodType.RoundUp;
                // Values outside the four also throw on the way back, so both directions reject
                // the same set.
                default: throw new NotSupportedException();
            }
        }
    }
}
