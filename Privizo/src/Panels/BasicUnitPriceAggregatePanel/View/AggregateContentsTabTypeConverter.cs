/*
 * Converts between a bound contents-type value and a tab index: forward unboxes it to int, back
 * passes the int and BasicUnitPriceAggregateContentsType.Total to EnumExtension.ToEnum.
 */
using System;
using System.Globalization;
using System.Windows.Data;



using Privizo.Types;


namespace Privizo.Panels.BasicUnitPriceAggregatePanel.View
{
    public class AggregateContentsTabTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (int)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
             EnumExtension.ToEnum((int)value, BasicUnitPriceAggregateContentsType.Total);
    }
}
