/*
 * Maps a price table element type to the bitmap stored under a matching key in the application
 * resources, so a binding can show one icon per kind. The standard and original variants of
 * yardstick, machine operation and construction package each have their own image.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Privizo.Types;

namespace Privizo.Common
{
public class PriceTableElementTypeToIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value is unboxed directly, so null or a value of another type throws instead of
        // returning null.
        switch ((PriceTableElementType) value)
        {
            case PriceTableElementType.Yardstick:
                // The as cast yields null if the resource under this key is not a BitmapImage, and
                // the resource indexer returns null for a missing key.
                return Application.Current.Resources["YardstickDisplayImage"] as BitmapImage;
            case PriceTableElementType.MachineOperation:
                return Application.Current.Resources["MachineOperationPriceTableDisplayImage"] as BitmapImage;
            case PriceTableElementType.ConstructionPackage:
                return Application.Current.Resources["ConstructionPackageDisplayImage"] as BitmapImage;
            case PriceTableElementType.OriginalYardstick:
                return Application.Current.Resources["OriginalYardstickDisplayImage"] as BitmapImage;
            case PriceTableElementType.OriginalMachineOperation:
                return Application.Current.Resources["OriginalMachineOperationPriceTableDisplayImage"] as BitmapImage;
            case PriceTableElementType.OriginalConstructionPackage:
                return Application.Current.Resources["OriginalConstructionPackageDisplayImage"] as BitmapImage;
        }
        // Element types without a case get no icon.
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
}
