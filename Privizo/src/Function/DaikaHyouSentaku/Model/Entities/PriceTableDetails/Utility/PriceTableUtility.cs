/*
 * Narrows a mixed sequence of price-table selection entities down to one concrete kind by checking
 * each item's runtime type. Callers can keep one list of base entities and pull out plain
 * selections, composite-package details, estimate-area or standard-area unit prices, or system
 * unit prices as needed. Every list result is copied into an array, so later changes to the source
 * do not show in it. A null source gives an empty result rather than null, except in the two
 * target filters.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Utility
{
    public static class PriceTableUtility
    {
        /// <summary>
        /// Keeps items whose runtime type is PriceTableSelectionEntity or derives from it, so
        /// branch entities pass too; for example [selection A, standard-area detail B] gives [A],
        /// since B derives straight from the base class.
        /// </summary>
        public static IEnumerable<PriceTableSelectionEntity> ToPriceTableSelections(this IEnumerable<BasePriceTableSelectionEntity> baseDetails)
        {
            if (null == baseDetails)
                return new List<PriceTableSelectionEntity>().ToArray();

            return baseDetails.
                Select(x => x as PriceTableSelectionEntity).
                Where(x => x != null).
                ToArray();
        }
        public static IEnumerable<ConstructionPackageDetailPriceTableSelectionEntity> ToConstructionPackageDetails(this IEnumerable<BasePriceTableSelectionEntity> baseDetails)
        {
            if (null == baseDetails)
                return new List<ConstructionPackageDetailPriceTableSelectionEntity>().ToArray();

            return baseDetails.
                Select(x => x as ConstructionPackageDetailPriceTableSelectionEntity).
                Where(x => x != null).
                ToArray();
        }
        public static IEnumerable<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity> ToConstructionPackageDetailEstimateAreaUnitPrices(this IEnumerable<BasePriceTableSelectionEntity> baseDetails)
        {
            if (null == baseDetails)
                return Enumerable.Empty<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>();

            return baseDetails.
                OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().
                ToArray();
        }
        /// <summary>
        /// Returns the first standard unit price item in source order, or null when there is none
        /// or the source is null; any later ones are ignored.
        /// </summary>
        public static ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity ToConstructionPackageDetailStandardUnitPrice(this IEnumerable<BasePriceTableSelectionEntity> baseDetails)
        {
            if (null == baseDetails)
                return null;

            return baseDetails.
                Select(x => x as ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity).
                Where(x => x != null).
                FirstOrDefault();
        }
        /// <summary>
        /// Keeps estimate-area items whose EstimateArea is set and flagged as a supplied-goods
        /// target; an item with no EstimateArea is dropped rather than failing.
        /// </summary>
        public static IEnumerable<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity> ToSuplliedGoodsTargetDetails(this IEnumerable<BasePriceTableSelectionEntity> baseDetails)
        {
            return baseDetails.
                OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().
                Where(x => x.EstimateArea != null && x.EstimateArea.IsSuppliedGoodsTarget).
                ToArray();
        }
        /// <summary>
        /// Same selection as the supplied-goods filter, but on the free-loan-machine flag.
        /// </summary>
        public static IEnumerable<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity> ToFreeLoanMachineTargetDetails(this IEnumerable<BasePriceTableSelectionEntity> baseDetails)
        {
            return baseDetails.
                OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().
                Where(x => x.EstimateArea != null && x.EstimateArea.IsFreeLoanMachineTarget).
                ToArray();
        }
        public static IEnumerable<SystemUnitPricePriceTableSelectionEntity> ToSystemUnitPrices(this IEnumerable<PriceTableSelectionEntity> details)
        {
            if (null == details)
                return new List<SystemUnitPricePriceTableSelectionEntity>().ToArray();

            return details
                .Select(x => x as SystemUnitPricePriceTableSelectionEntity)
                .Where(x => x != null)
                .ToArray();
        }
    }
}
