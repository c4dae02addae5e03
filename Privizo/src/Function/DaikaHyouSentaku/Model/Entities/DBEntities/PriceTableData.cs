/*
 * Base for loaded price table records: it stores the key that identifies a table (year, month,
 * revision, orderer category code, standard category code and table code) and lets callers test
 * the table kind against a unit price table reference type. Derived classes pick one of two
 * constructors. One copies the key from a primary key entity; the other takes the table code from
 * the caller and the rest of the key from fixed constants chosen by an original stack type. The
 * kind itself is abstract and supplied by each derived class.
 */
using Privizo.Core.Elements;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities
{
    public abstract class PriceTableData
    {
        /// <summary>
        /// Derived classes assign this in their own constructor bodies, which run after the base
        /// constructor, so nothing in the base constructors may read it.
        /// </summary>
        public abstract PriceTableElementType PriceTableType { get; }

        /// <summary>
        /// The key fields have protected setters: only the constructors here and derived classes
        /// can change them.
        /// </summary>
        public string Year { get; protected set; }

        public string Month { get; protected set; }

        public short Revision { get; protected set; }

        public string OrdererCategoryCode { get; protected set; }

        public string StandardCategoryCode { get; protected set; }

        public string PriceTableCode { get; protected set; }

        /// <summary>
        /// Not set by either constructor; it starts as a display code wrapping an empty string and
        /// can be replaced by any caller.
        /// </summary>
        public DisplayCodeElement DisplaySubCode { get; set; } = new DisplayCodeElement(string.Empty);

        protected PriceTableData(PriceTablePrimaryKeyEntity priceTablePrimaryKey)
        {
            if (priceTablePrimaryKey == null)
            {
                throw new ArgumentNullException();
            }

            Year = priceTablePrimaryKey.Year;
            Month = priceTablePrimaryKey.Month;
            Revision = priceTablePrimaryKey.Revision;
            OrdererCategoryCode = priceTablePrimaryKey.OrdererCategoryCode;
            StandardCategoryCode = priceTablePrimaryKey.StandardCategoryCode;
            PriceTableCode = priceTablePrimaryKey.PriceTableCode;
        }

        protected PriceTableData(string priceTableCode, StackType stackType)
        {
            // Each supported stack type maps to a five-value tuple of constants; any other stack
            // type throws NotSupportedException before a field is set.
            var priceTable = stackType switch
            {
                StackType.OriginalYardstick => (
                    Core.Entities.OriginalPriceTableConstant.OriginalYardstickYear,
                    Core.Entities.OriginalPriceTableConstant.OriginalYardstickMonth,
                    Core.Entities.OriginalPriceTableConstant.OriginalYardstickRevision,
                    Core.Entities.OriginalPriceTableConstant.OriginalYardstickOrdererCategoryCode,
                    Core.Entities.OriginalPriceTableConstant.OriginalYardstickStandardCategoryCode),
                StackType.OriginalMachineOperation => (
                    Core.Entities.OriginalPriceTableConstant.OriginalMachineOperationYear,
                    Core.Entities.OriginalPriceTableConstant.OriginalMachineOperationMonth,
                    Core.Entities.OriginalPriceTableConstant.OriginalMachineOperationRevision,
                    Core.Entities.OriginalPriceTableConstant.OriginalMachineOperationOrdererCategoryCode,
                    Core.Entities.OriginalPriceTableConstant.OriginalMachineOperationStandardCategoryCode),
                StackType.OriginalConstructionPackage => (
                    Core.Entities.OriginalPriceTableConstant.OriginalConstructionPackageYear,
                    Core.Entities.OriginalPriceTableConstant.OriginalConstructionPackageMonth,
                    Core.Entities.OriginalPriceTableConstant.OriginalConstructionPackageRevision,
                    Core.Entities.OriginalPriceTableConstant.OriginalConstructionPackageOrdererCategoryCode,
                    Core.Entities.OriginalPriceTableConstant.OriginalConstructionPackageStandardCategoryCode),
                _ => throw new NotSupportedException(),
            };

            // Item1 to Item5 follow the tuple order above: year, month, revision, orderer category
            // code, standard category code.
            Year = priceTable.Item1;
            Month = priceTable.Item2;
            Revision = priceTable.Item3;
            OrdererCategoryCode = priceTable.Item4;
            StandardCategoryCode = priceTable.Item5;
            // The table code is the only key field taken from the caller in this path.
            PriceTableCode = priceTableCode;
        }

        /// <summary>
        /// Matches by name one-for-one, so kinds never cross: a SpecialYardstick table returns true
        /// only for SpecialYardstick and false for Yardstick or OriginalYardstick.
        /// </summary>
        public bool IsEqualType(UnitPriceTableReferenceType type)
        {
            switch(PriceTableType)
            {
                case PriceTableElementType.Yardstick:
                    return type == UnitPriceTableReferenceType.Yardstick;
                case PriceTableElementType.MachineOperation:
                    return type == UnitPriceTableReferenceType.MachineOperation;
                case PriceTableElementType.ConstructionPackage:
                    return type == UnitPriceTableReferenceType.ConstructionPackage;
                case PriceTableElementType.SpecialYardstick:
                    return type == UnitPriceTableReferenceType.SpecialYardstick;
                case PriceTableElementType.SpecialMachineOperation:
                    return type == UnitPriceTableReferenceType.SpecialMachineOperation;
                case PriceTableElementType.SpecialConstructionPackage:
                    return type == UnitPriceTableReferenceType.SpecialConstructionPackage;
                case PriceTableElementType.OriginalYardstick:
                    return type == UnitPriceTableReferenceType.OriginalYardstick;
                case PriceTableElementType.OriginalMachineOperation:
                    return type == UnitPriceTableReferenceType.OriginalMachineOperation;
                case PriceTableElementType.OriginalConstructionPackage:
                    return type == UnitPriceTableReferenceType.OriginalConstructionPackage;
                // An element type not listed above matches no reference type at all.
                default:
                    return false;
            }
        }
    }
}
