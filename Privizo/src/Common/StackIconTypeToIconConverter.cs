/*
 * Maps each StackIconType to a bitmap stored in the application resources under a fixed key, so a
 * binding can show the icon for an item's kind.
 */
using Privizo.Types;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Privizo.Common
{
    public class StackIconTypeToIconConverter : IValueConverter
    {
        /// <summary>
        /// Each lookup uses Application.Current.Resources, so the key must be defined at
        /// application level or in its merged dictionaries; a missing key, or a resource that is
        /// not a BitmapImage, yields null and no image.
        /// </summary>
        public object Convert(Object value,
                              Type targetType,
                              Object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // The bound value must be a StackIconType; a null value throws here.
            StackIconType stackIconType = (StackIconType)value;
            switch (stackIconType)
            {
                // Unknown kinds get a dedicated placeholder image rather than the null of the
                // default case.
                case StackIconType.UnKnown:
                    return Application.Current.Resources["UnknownItemDisplayImage"] as BitmapImage;
                // Classification0 has its own image, separate from the general Classification one.
                case StackIconType.Classification0:
                    return Application.Current.Resources["ItemizedStatement0DisplayImage"] as BitmapImage;
                // Lower classifications use this key exactly as written, without the Image suffix
                // that the other keys carry.
                case StackIconType.LowerClassification:
                    return Application.Current.Resources["LowerItemizedStatementDisplay"] as BitmapImage;
                case StackIconType.Classification:
                    return Application.Current.Resources["ItemizedStatementDisplayImage"] as BitmapImage;
                // The basic unit price kinds (plain, special, original and registration) each map
                // to their own image key.
                case StackIconType.BasicUnitPrice:
                    return Application.Current.Resources["BasicUnitPriceDisplayImage"] as BitmapImage;
                case StackIconType.SpecialBasicUnitPrice:
                    return Application.Current.Resources["SpecialBasicUnitPriceDisplayImage"] as BitmapImage;
                case StackIconType.OriginalBasicUnitPrice:
                    return Application.Current.Resources["OriginalBasicUnitPriceDisplayImage"] as BitmapImage;
                case StackIconType.RegistrationBasicUnitPrice:
                    return Application.Current.Resources["RegistrationBasicUnitPriceDisplayImage"] as BitmapImage;
                // Yardstick kinds follow the same split into plain, special and original.
                case StackIconType.Yardstick:
                    return Application.Current.Resources["YardstickDisplayImage"] as BitmapImage;
                case StackIconType.SpecialYardstick:
                    return Application.Current.Resources["SpecialYardstickDisplayImage"] as BitmapImage;
                case StackIconType.OriginalYardstick:
                    return Application.Current.Resources["OriginalYardstickDisplayImage"] as BitmapImage;
                // Machine operation kinds map to the price-table image keys.
                case StackIconType.MachineOperation:
                    return Application.Current.Resources["MachineOperationPriceTableDisplayImage"] as BitmapImage;
                case StackIconType.SpecialMachineOperation:
                    return Application.Current.Resources["SpecialMachineOperationPriceTableDisplayImage"] as BitmapImage;
                case StackIconType.OriginalMachineOperation:
                    return Application.Current.Resources["OriginalMachineOperationPriceTableDisplayImage"] as BitmapImage;
                case StackIconType.ConstructionPackage:
                    return Application.Current.Resources["ConstructionPackageDisplayImage"] as BitmapImage;
                // Details rows inside a construction package use the basic-unit-price-in-package
                // image rather than a key named after the kind; for example,
                // ConstructionPackageDetails resolves to
                // BasicUnitPriceInConstructionPackageDisplayImage.
                case StackIconType.ConstructionPackageDetails:
                    return Application.Current.Resources["BasicUnitPriceInConstructionPackageDisplayImage"] as BitmapImage;
                case StackIconType.SpecialConstructionPackage:
                    return Application.Current.Resources["SpecialConstructionPackageDisplayImage"] as BitmapImage;
                case StackIconType.OriginalConstructionPackage:
                    return Application.Current.Resources["OriginalConstructionPackageDisplayImage"] as BitmapImage;
                case StackIconType.SystemUnitPrice:
                    return Application.Current.Resources["SystemUnitPriceDisplayImage"] as BitmapImage;
                case StackIconType.ExpenseItem:
                    return Application.Current.Resources["ExpenseDisplayImage"] as BitmapImage;
                // Special package details likewise use the special basic-unit-price-in-package
                // image.
                case StackIconType.SpecialConstructionPackageDetails:
                    return Application.Current.Resources["SpecialBasicUnitPriceInConstructionPackageDisplayImage"] as BitmapImage;
                // Any value without a case, such as a newly added kind, shows no icon.
                default:
                    return null;
            }
        }
        /// <summary>
        /// Icons cannot be turned back into kinds, so the reverse direction always returns null.
        /// </summary>
        public object ConvertBack(object value,
                                  Type targetType,
                                  Object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
