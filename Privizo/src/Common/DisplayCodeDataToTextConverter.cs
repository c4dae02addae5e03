/*
 * Turns objects carrying display codes into the text shown for them, and anything else into its
 * string form.
 */
using Privizo.Function.Common.Interface;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Privizo.Common
{
    public class DisplayCodeDataToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                // The extended interface is tested first, so for an object matching both cases a
                // non-empty notation code takes precedence.
                case IDisplayCodeDataEx _i:
                    return FormatDisplayCodeData(_i.DisplayCode, _i.DisplaySubCode, _i.NotationCode);
                case IDisplayCodeData _i:
                    return FormatDisplayCodeData(_i.DisplayCode, _i.DisplaySubCode);
                default:
                    // Concatenating with an empty string turns null into "" instead of returning
                    // null.
                    return value + string.Empty;
            }
        }
        internal static string FormatDisplayCodeData(string displayCode, string displaySubCode, string notationCode = null)
        {
            // A non-empty notation code replaces everything; otherwise code "A12" with sub-code
            // "3" gives "A12 - 3", and an empty sub-code gives just "A12".
            return string.IsNullOrEmpty(notationCode) ? displayCode + (string.IsNullOrEmpty(displaySubCode) ? "" : " - " + displaySubCode) : notationCode;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
