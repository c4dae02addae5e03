/*
 * Both helpers parse the text as a decimal and return it unchanged when parsing fails.
 */
using System;

namespace Privizo.Common
{
    static class Util
    {
        public static string DecimalToString(this string value)
        {
            decimal d;

            // The dot check keeps integers like "100" from losing their zeros, while "10.50" trims
            // to "10.5" and "10.0" trims to "10.", which parses as 10.
            if (!string.IsNullOrEmpty(value) && value.IndexOf(".") >= 0 && decimal.TryParse(value.TrimEnd('0'), out d))
            {
                return d.ToString();
            }
            else return value;
        }

        public static string FormatNumeric(string value)
        {
            decimal d;

            if (decimal.TryParse(value, out d))
            {
                var dStr = d.ToString(System.Globalization.CultureInfo.InvariantCulture).TrimEnd('0');
                int idx = dStr.IndexOf('.');

                if (idx == -1)
                {
                    return d.ToString("N0");
                }
                else
                {
                    // The decimals kept equal the digits left after trimming, so "1234.500"
                    // becomes "1234.5" and prints with N1 as "1,234.5".
                    return d.ToString("N" + (dStr.Substring(idx + 1, dStr.Length - (idx + 1)).Length));
                }
            }
            else return value;
        }

    }
}
