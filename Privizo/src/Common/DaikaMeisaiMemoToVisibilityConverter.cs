/*
 * Hides an element for memo rows and shows it for every other StackType, and also for any value
 * that is not a StackType at all, including null.
 */
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Privizo.Common
{
    public class DaikaMeisaiMemoToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is StackType)
            {
                var type = (StackType)value;
                // Hidden rather than Collapsed keeps the element's space, so memo rows stay
                // aligned with the other rows.
                if (type == StackType.Memo)
                    return Visibility.Hidden;
            }
            
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
