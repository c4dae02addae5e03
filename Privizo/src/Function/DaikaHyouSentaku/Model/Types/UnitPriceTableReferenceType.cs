/*
 * Reference kind of one constitution row of a price table, read from the rows' two-digit
 * ReferenceType column with ToEnum. The master rows hold 00 (none), 10 (basic unit price),
 * 20 (yardstick), 30 (machine operation) and 40 (construction package); the own and special
 * kinds follow their base kind's ten.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 単価表参照区分
    /// </summary>
    public enum UnitPriceTableReferenceType
    {
        None = 0,
        BasicUnitPrice = 10,
        OriginalBasicUnitPrice = 11,
        SpecialBasicUnitPrice = 12,
        RegistrationBasicUnitPrice = 13,
        Yardstick = 20,
        OriginalYardstick = 21,
        SpecialYardstick = 22,
        MachineOperation = 30,
        OriginalMachineOperation = 31,
        SpecialMachineOperation = 32,
        ConstructionPackage = 40,
        OriginalConstructionPackage = 41,
        SpecialConstructionPackage = 42,
        Unknown = 90,
    }
}
