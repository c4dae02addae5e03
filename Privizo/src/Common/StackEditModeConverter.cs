/*
 * Turns the bound edit mode into a bool that is true when it differs from the mode passed as the
 * converter parameter, so a control can be enabled in every mode except that one.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Privizo.Common
{
    public class StackEditModeConverter:IValueConverter
    {
        public object Convert(object value,
                        Type targetType, object parameter,
                        System.Globalization.CultureInfo culture)
        {
            // The parameter must be a StackEditMode value; a null parameter or one of another type
            // makes this cast throw.
            StackEditMode type = (StackEditMode)parameter;

            if (value is StackEditMode)
            {
                StackEditMode stackType = (StackEditMode)value;
                if (type != stackType)    //ConfigTypeとStackTypeが違ったらTrue
                {
                    return true;
                }
                else    //ConfigTypeとStackTypeが同じならFalse
                {
                    return false;
                }
            }
            else
            {
                // A value that is not a StackEditMode, including null, gives false.
                return false;
            }
        }
        public object ConvertBack(object value, Type targetType,
                                object parameter, System.Globalization.CultureInfo culture)
        {
            return null; // もどさない
        }
    }
}
