/*
 * Turns an edit status from either of two status enums into a solid brush for a binding:
 * transparent for None, red for Error and spring green for Edited. Any other value of those enums
 * also gets a transparent brush. A value of any other type, including null, yields null. Only
 * one-way binding works, because the reverse conversion always returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Privizo.Function.EditOriginalBasicUnitPrice.Model;
using Privizo.Function.EditOriginalPriceTable.Model;

namespace Privizo.Common
{
public class OriginalEditStatusColorConverter : IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        if (value is OriginalBasicUnitPriceEditStatusType || value is OriginalPriceTableEditStatusType)
        {
            // A new brush is created on every call, so bound elements never share one instance.
            var brush = new SolidColorBrush();
            if (value is OriginalBasicUnitPriceEditStatusType)
            {
                switch ((OriginalBasicUnitPriceEditStatusType) value)
                {
                    case OriginalBasicUnitPriceEditStatusType.None:
                        brush.Color = Colors.Transparent;
                        return brush;
                    case OriginalBasicUnitPriceEditStatusType.Error:
                        brush.Color = Colors.Red;
                        return brush;
                    case OriginalBasicUnitPriceEditStatusType.Edited:
                        brush.Color = Colors.SpringGreen;
                        return brush;
                }
            }
            else if (value is OriginalPriceTableEditStatusType)
            {
                switch ((OriginalPriceTableEditStatusType) value)
                {
                    case OriginalPriceTableEditStatusType.None:
                        brush.Color = Colors.Transparent;
                        return brush;
                    case OriginalPriceTableEditStatusType.Error:
                        brush.Color = Colors.Red;
                        return brush;
                    case OriginalPriceTableEditStatusType.Edited:
                        brush.Color = Colors.SpringGreen;
                        return brush;
                }
            }
            // Reached only for a status value outside the three handled cases, such as an integer
            // cast to the enum that matches no case; it falls back to transparent.
            brush.Color = Colors.Transparent;
            return brush;
        }
        return null;
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
}
