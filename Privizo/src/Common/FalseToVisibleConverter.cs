/*
 * Inverts a bool into visibility: false, null or any non-bool value shows the element, and true
 * collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Privizo.Common
{
    /// <summary>
    /// bool型を表示・非表示に変換するコンバータ
    /// 入力値がfalseのときは、表示する
    /// 入力値がtrueのときは、非表示する
    /// </summary>
    public class FalseToVisibleConverter : IValueConverter
    {
		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool b = false;

            if (value is bool)
                b = (bool)value;
            else if (value is bool?)
                b = ((bool?)value).GetValueOrDefault();

            return b ? Visibility.Collapsed : Visibility.Visible;
		}
		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed true sends the converter parameter back to the source; anything else,
            // including a Visibility value from the target, leaves the source unchanged.
            if (value.Equals(true))
            {
                return parameter;
            }

            return Binding.DoNothing;
        }
    }
}
