/*
 * Represents a construction package detail row holding a standard unit price and remarks read from
 * a constitution rate table. Its detail type is fixed to P and its stack type to the regular
 * detail stack. The copy constructor carries both values over. The Resolve methods wrap such a
 * copy, built with the inherit item, in a standard unit price stack entity.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.ConstructionPackageItems;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using System;
using Privizo.Types;
using Privizo.Common;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    public class ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity
        : ConstructionPackageDetailPriceTableSelectionEntity, Core.Interfaces.Stack.IConstructionPackageDetailStandardUnitPriceStack
    {
        /// <summary>
        /// 標準単価
        /// </summary>
        public UnitPriceElement StandardUnitPrice { get; } = new UnitPriceElement(string.Empty);

        /// <summary>
        /// 備考
        /// </summary>
        public RemarksElement Remarks { get; } = new RemarksElement(string.Empty);

        /// <summary>
        /// A table is required; a null unit price or null remarks in it become empty strings, so
        /// both values are non-null right after construction.
        /// </summary>
        public ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, ConstructionPackageContitutionRateTableEntity contitutionRateTable)
            : base(priceTableSelectionManager, Privizo.Types.ConstructionPackageDetailType.P)
        {
            if (contitutionRateTable == null) {
                throw new ArgumentNullException();
            }
            
            // Unlike the estimate-area detail, the stack type here does not depend on any
            // reference type.
            stackType = new StackTypeElement(Privizo.Types.StackType.ConstructionPackageDetails);
            StandardUnitPrice.Value = contitutionRateTable?.StandardUnitPrice ?? string.Empty;
            Remarks.Value = contitutionRateTable?.Remarks ?? string.Empty;
        }

        /// <summary>
        /// Copies the two values as strings; the detail type comes from the base copy constructor.
        /// </summary>
        public ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity(ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        {
            StandardUnitPrice.Value = source.StandardUnitPrice.Value;
            Remarks.Value = source.Remarks.Value;
        }

        public override Core.Interfaces.Stack.IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            // Document and stack resolution produce the same kind of entity from a copy made with
            // the inherit item.
            return new ConstructionPackageDetailStandardUnitPriceStackEntity(new ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity(this, inheritItem) as Core.Interfaces.Stack.IConstructionPackageDetailStandardUnitPriceStack);
        }

        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            return new ConstructionPackageDetailStandardUnitPriceStackEntity(new ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity(this, inheritItem) as Core.Interfaces.Stack.IConstructionPackageDetailStandardUnitPriceStack);
        }
    }
}
