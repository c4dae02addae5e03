/*
 * Same pattern for AggregateRangeTabType: forward unboxes the bound value to an int tab index,
 * back turns that index into the enum through ToEnum, passing All.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Privizo.Types;

namespace Privizo.Panels.BasicUnitPriceAggregatePanel.View
{
    public class AggregateRangeTabTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (int)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            ((int)value).ToEnum(AggregateRangeTabType.All);
    }
}
