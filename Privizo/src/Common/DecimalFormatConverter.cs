/*
 * Displays numbers without trailing zeros, and turns edited text back into a decimal, falling back
 * to zero.
 */
using Privizo.Common.Utility;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Privizo.Common
{
    public class DecimalFormatConverter : IValueConverter
    {
        public DecimalFormatConverter() : base() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value whose text parses as a decimal under NumberStyles.Any is formatted; null
            // or non-numeric values show as an empty string.
            if (value != null && IsNumeric(value))
            {
                return TrimZero(value.ToString());
            }
            return string.Empty;
        }

        private static string TrimZero(string value)
        {
            // If the rounding parse fails, the original text is shown unchanged.
            if (!Utility.Utility.TryParseRoundDecimal(value, out var decValue)) { return value; }
            // Keeps up to 14 decimal places and drops trailing zeros, so a parsed 12.500 prints as
            // "12.5" and 3.000 prints as "3".
            return decValue.ToString("0." + new string('#', 14));
        }

        public static bool IsNumeric(object value)
        {
            return decimal.TryParse(value.ToString(), NumberStyles.Any, null, out var decValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unparseable input becomes 0 instead of a binding error.
            if (decimal.TryParse(value.ToString(), NumberStyles.Any, null, out var converted))
            {
                return converted;
            }
            else
            {
                return new decimal(0);
            }
        }
    }
}
