/*
 * Groups UnitPriceTableReferenceType values into families, telling price tables apart from basic
 * unit prices. Each test is a switch over named members with a false default, so any member not
 * listed counts as outside the family.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 単価表参照区分拡張クラス
    /// </summary>
    public static class UnitPriceTableReferenceTypeExtensiton
    {
        /// <summary>
        /// True for the plain, Special and Original forms of the yardstick, machine operation and
        /// construction package kinds, nine members in all.
        /// </summary>
        public static bool IsPriceTable(this UnitPriceTableReferenceType referenceType)
        {
            switch (referenceType)
            {
                case UnitPriceTableReferenceType.Yardstick: return true;
                case UnitPriceTableReferenceType.MachineOperation: return true;
                case UnitPriceTableReferenceType.ConstructionPackage: return true;
                case UnitPriceTableReferenceType.SpecialYardstick: return true;
                case UnitPriceTableReferenceType.SpecialMachineOperation: return true;
                case UnitPriceTableReferenceType.SpecialConstructionPackage: return true;
                case UnitPriceTableReferenceType.OriginalYardstick: return true;
                case UnitPriceTableReferenceType.OriginalMachineOperation: return true;
                case UnitPriceTableReferenceType.OriginalConstructionPackage: return true;
                default: return false;
            }
        }

        /// <summary>
        /// includeSpecial affects only SpecialBasicUnitPrice; e.g. with includeSpecial false,
        /// SpecialBasicUnitPrice gives false, while OriginalBasicUnitPrice and
        /// RegistrationBasicUnitPrice still give true.
        /// </summary>
        public static bool IsBasicUnitPrice(this UnitPriceTableReferenceType referenceType, bool includeSpecial)
        {
            switch (referenceType)
            {
                case UnitPriceTableReferenceType.BasicUnitPrice: return true;
                case UnitPriceTableReferenceType.SpecialBasicUnitPrice: return includeSpecial;
                case UnitPriceTableReferenceType.OriginalBasicUnitPrice: return true;
                case UnitPriceTableReferenceType.RegistrationBasicUnitPrice: return true;
                default: return false;
            }
        }

        /// <summary>
        /// A subset of IsPriceTable made of the three Special forms, so any value that is true here
        /// is also true there.
        /// </summary>
        public static bool IsSpecialPriceTable(this UnitPriceTableReferenceType referenceType)
        {
            switch (referenceType)
            {
                case UnitPriceTableReferenceType.SpecialYardstick: return true;
                case UnitPriceTableReferenceType.SpecialMachineOperation: return true;
                case UnitPriceTableReferenceType.SpecialConstructionPackage: return true;
                default: return false;
            }
        }
    }
}
