/*
 * Passes values through unchanged for display; on the way back, empty or unparseable text becomes
 * null for a decimal? target and 0 for a decimal target.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Privizo.Common
{
    public class DecimalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text;
            // Values that are not strings, and strings that do parse, are returned as they are and
            // left to the binding engine to convert.
            if ((text = (value as string)) != null && (string.IsNullOrEmpty(text) || !decimal.TryParse(text, out _)))
            {
                if (targetType == typeof(decimal?))
                {
                    return null;
                }
                if (targetType == typeof(decimal))
                {
                    return 0m;
                }
            }
            return value;
        }
    }
}
