/*
 * Lenient string-to-number conversions in which null, blank or unparsable input yields zero
 * instead of an error, so a genuine 0 and a bad value look the same to the caller.
 */
using Privizo.Common.Utility;

namespace Privizo.Common.Converter
{
    public class TypeConverter
    {
        public static short ConvertStringToShort(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return 0;
            }

            // TryParse uses the current culture and fails on values outside -32768..32767, so
            // those also come back as 0.
            if (short.TryParse(s, out var result))
            {
                return result;
            }

            return 0;
        }

        public static int ConvertStringToInt(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return 0;
            }

            if (int.TryParse(s, out var result))
            {
                return result;
            }

            return 0;
        }

        public static decimal ConvertStringToDecimal(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return 0.0m;
            }

            if (Utility.Utility.TryParseRoundDecimal(s, out var result))
            {
                return result;
            }

            return 0.0m;
        }
    }
}
