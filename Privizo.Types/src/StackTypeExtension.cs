/*
 * Groups of stack types that the client asks about.
 */
using System.Collections.Generic;

namespace Privizo.Types
{
    public static class StackTypeExtension
    {
        /// <summary>A note row, plain or special.</summary>
        public static bool IsMemo(this StackType stackType) => stackType == StackType.Memo || stackType == StackType.SpecialMemo;
    }

    public static class Constant
    {
        /// <summary>
        /// The rows that are carried out at a price of their own (price tables, basic unit prices and
        /// the estimate-area rows of construction packages), as opposed to headings, notes, sundry
        /// expenses, rates and unknown rows; the price-table selection gives corrections to these.
        /// </summary>
        public static IReadOnlyCollection<StackType> ActualExecutionStackTypes { get; } = new HashSet<StackType>
        {
            StackType.Yardstick, StackType.OriginalYardstick, StackType.SpecialYardstick,
            StackType.MachineOperation, StackType.OriginalMachineOperation, StackType.SpecialMachineOperation,
            StackType.ConstructionPackage, StackType.OriginalConstructionPackage, StackType.SpecialConstructionPackage,
            StackType.ConstructionPackageDetails, StackType.SpecialConstructionPackageDetails,
            StackType.BasicUnitPrice, StackType.OriginalBasicUnitPrice, StackType.RegistrationBasicUnitPrice, StackType.SpecialBasicUnitPrice,
        };
    }
}
