/*
 * Represents a construction package detail row priced by a constitution rate, built from a
 * constitution rate item and always resolved with the regular detail stack type. The item's rate
 * text is normalized into ConstitutionRate. Both Resolve methods build a copy with the inherit
 * item and wrap it in a rate stack entity.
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
    public class ConstructionPackageDetailRatePriceTableSelectionEntity
        : ConstructionPackageDetailPriceTableSelectionEntity, Core.Interfaces.Stack.IConstructionPackageDetailRateStack
    {
        /// <summary>
        /// 構成比
        /// </summary>
        public RateElement ConstitutionRate { get; } = new RateElement(string.Empty);

        /// <summary>
        /// 構成比項目
        /// </summary>
        public ConstructionPackageContitutionRateItemEntity ContitutionRateItem { get; }

        /// <summary>
        /// The item's ConstitutionItemKey is handed to the base constructor as the detail type.
        /// </summary>
        public ConstructionPackageDetailRatePriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, ConstructionPackageContitutionRateItemEntity contitutionRateItem)
            : base(priceTableSelectionManager, contitutionRateItem.ConstitutionItemKey)
        {
            ContitutionRateItem = contitutionRateItem ?? throw new ArgumentNullException();

            stackType = new StackTypeElement(Privizo.Types.StackType.ConstructionPackageDetails);
            // Missing or unparsable rate text becomes "0", while "7.0" stays "7.0" because a
            // decimal keeps its scale when printed back.
            ConstitutionRate.Value = decimal.TryParse(ContitutionRateItem.MachineLaborMaterialConstitutionRate, out var val) ? val.ToString() : "0";
        }

        public ConstructionPackageDetailRatePriceTableSelectionEntity(ConstructionPackageDetailRatePriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        {
            // The copy takes the source's current rate but does not keep the item, so
            // ContitutionRateItem is null on the copy.
            ConstitutionRate.Value = source.ConstitutionRate.Value;
        }

        public override Core.Interfaces.Stack.IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            // Passes a fresh copy built with the inherit item, not this instance, to the rate
            // stack entity.
            return new ConstructionPackageDetailRateStackEntity(new ConstructionPackageDetailRatePriceTableSelectionEntity(this, inheritItem) as Core.Interfaces.Stack.IConstructionPackageDetailRateStack);
        }

        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            return new ConstructionPackageDetailRateStackEntity(new ConstructionPackageDetailRatePriceTableSelectionEntity(this, inheritItem) as Core.Interfaces.Stack.IConstructionPackageDetailRateStack);
        }
    }
}
