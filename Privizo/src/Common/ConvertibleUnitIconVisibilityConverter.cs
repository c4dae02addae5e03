/*
 * Maps a bound value to the visibility of a convertible-unit icon: visible only for a
 * BasicUnitPriceStackNodeViewModel whose RpHasConvertibleUnits holds true, and ConvertBack returns
 * null.
 */
using Privizo.Pages.Stack.Common.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Privizo.Common
{
    public class ConvertibleUnitIconVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var viewModel = value as BasicUnitPriceStackNodeViewModel;
            // Null or any other type falls through the null-conditional to false, so the icon
            // collapses and takes no layout space.
            return (viewModel?.RpHasConvertibleUnits.Value ?? false) ? Visibility.Visible : Visibility.Collapsed;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
