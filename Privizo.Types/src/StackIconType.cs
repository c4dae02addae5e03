/*
 * Names the icon kinds a stack row can show, numbered 0 to 23 with no gaps. From BasicUnitPrice
 * on, the names run in alphabetical order, so a new name inserted in that order would shift every
 * later number.
 */
namespace Privizo.Types
{
    /// <summary>
    /// 積上げのアイコン種類
    /// </summary>
    public enum StackIconType
    {
        /// <summary>
        /// 0 is the default of an unset field, so a row with no icon set reads as None.
        /// </summary>
        None = 0,
        UnKnown = 1,
        BasicUnitPrice = 2,
        Classification = 3,
        Classification0 = 4,
        Classification1 = 5,
        Classification2 = 6,
        ConstructionPackage = 7,
        ConstructionPackageDetails = 8,
        ExpenseItem = 9,
        LowerClassification = 10,
        MachineOperation = 11,
        OriginalBasicUnitPrice = 12,
        OriginalConstructionPackage = 13,
        OriginalMachineOperation = 14,
        OriginalYardstick = 15,
        RegistrationBasicUnitPrice = 16,
        SpecialBasicUnitPrice = 17,
        SpecialConstructionPackage = 18,
        SpecialConstructionPackageDetails = 19,
        SpecialMachineOperation = 20,
        SpecialYardstick = 21,
        SystemUnitPrice = 22,
        Yardstick = 23,
    }
}
