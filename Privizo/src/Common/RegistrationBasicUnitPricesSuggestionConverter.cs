/*
 * Decides whether a suggestion icon shows for a row, from two bound values: its stack icon type
 * and its display sub code. The icon is visible only when the type is one of the listed kinds, the
 * sub code is non-empty, and the current construction's registered basic unit prices hold an entry
 * whose first item has the same display sub code.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Privizo.Common;
using Privizo.Types;

namespace Privizo.Common
{
public class RegistrationBasicUnitPricesSuggestionConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // A first value that is not a StackIconType falls back to the enum default. A non-string
        // second value becomes an empty string, which alone forces Collapsed.
        var stackIconType = values[0] is StackIconType ? (StackIconType) values[0] : default(StackIconType);
        var displaySubCode = values[1] as string ?? string.Empty;

        // The && checks run left to right, so the registered prices are read only after the type
        // and sub code pass. For example, a Yardstick row with sub code "A1" is visible only if
        // some entry's DisplaySubCode.Value equals "A1" exactly, with ordinal and case-sensitive
        // comparison.
        if ((stackIconType == StackIconType.Classification0 || stackIconType == StackIconType.Classification ||
             stackIconType == StackIconType.LowerClassification || stackIconType == StackIconType.Yardstick ||
             stackIconType == StackIconType.SpecialYardstick || stackIconType == StackIconType.OriginalYardstick ||
             stackIconType == StackIconType.MachineOperation ||
             stackIconType == StackIconType.SpecialMachineOperation ||
             stackIconType == StackIconType.OriginalMachineOperation ||
             stackIconType == StackIconType.ConstructionPackage ||
             stackIconType == StackIconType.SpecialConstructionPackage ||
             stackIconType == StackIconType.OriginalConstructionPackage ||
             stackIconType == StackIconType.UnKnown) && !string.IsNullOrEmpty(displaySubCode) &&
            Privizo.Core.CoreContext.Construction.RegistrationBasicUnitPrices.Count() > 0 &&
            Privizo.Core.CoreContext.Construction.RegistrationBasicUnitPrices.Any(x =>
                    x.Item1.DisplaySubCode.Value == displaySubCode))
            return Visibility.Visible;

        return Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return null;
    }
}
}
