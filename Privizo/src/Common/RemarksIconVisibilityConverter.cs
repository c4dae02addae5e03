/*
 * Shows the remarks icon only when the bound value is non-null and its ToString text is non-empty.
 * Otherwise the icon is collapsed so it takes no layout space. Whitespace-only text still counts
 * as present.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Privizo.Common
{
public class RemarksIconVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null || string.IsNullOrEmpty(value.ToString()))
            return Visibility.Collapsed;
        return Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
}
