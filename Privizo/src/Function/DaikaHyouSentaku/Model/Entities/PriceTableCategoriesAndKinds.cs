/*
 * Holds three year, month and revision sets (price table, yardstick and construction package)
 * together with the price table's orderer and scale category codes. It turns the yardstick and
 * construction package sets into StandardCategoryEntity values. The parameterless constructor
 * leaves the placeholders "0000", "00", revision 0 and empty codes. The kind-based constructor
 * unwraps each set from a PriceTableUnitPriceKindEntity. The in-house constructor copies one
 * category's date set into all three.
 */
using Privizo.Core.Entities;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.StackData;
using Privizo.Types;
using System;
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities
{
    public class PriceTableCategoriesAndKinds
    {

        public string PriceTableYear { get; } = "0000";

        public string PriceTableMonth { get; } = "00";

        public string PriceTableOrdererCategoryCode { get; } = string.Empty;

        public string PriceTableStandardCategoryCode { get; } = string.Empty;

        public short PriceTableRevision { get; }
        public string YardstickYear { get; } = "0000";
        public string YardstickMonth { get; } = "00";
        public short YardstickRevision { get; }

        public string ConstructionPackageYear { get; } = "0000";

        public string ConstructionPackageMonth { get; } = "00";

        public short ConstructionPackageRevision { get; }

        public PriceTableCategoriesAndKinds() { }
        /// <summary>
        /// The year, month, revision and orderer fields come from the kind. Only the scale category
        /// code comes from the separate category argument, so the two inputs must describe the same
        /// price table.
        /// </summary>
        public PriceTableCategoriesAndKinds(PriceTableUnitPriceKindEntity kind, StandardCategoryEntity priceTableStandardCategory)
        {
            if (kind is null) { throw new ArgumentNullException(); }

            if (priceTableStandardCategory is null) { throw new ArgumentNullException(); }

            PriceTableYear = kind.PriceTableYear.Value;
            PriceTableMonth = kind.PriceTableMonth.Value;
            // Each kind member is an element wrapper, and its Value is copied so that this class
            // holds plain strings and shorts.
            PriceTableRevision = kind.PriceTableRevision.Value;
            PriceTableOrdererCategoryCode = kind.PriceTableOrdererCategoryCode.Value;
            PriceTableStandardCategoryCode = priceTableStandardCategory.StandardCategoryCode;

            YardstickYear = kind.YardstickYear.Value;
            YardstickMonth = kind.YardstickMonth.Value;
            YardstickRevision = kind.YardstickRevision.Value;

            ConstructionPackageYear = kind.ConstructionPackageYear.Value;
            ConstructionPackageMonth = kind.ConstructionPackageMonth.Value;
            ConstructionPackageRevision = kind.ConstructionPackageRevision.Value;
        }
        /// <summary>
        /// An in-house standard has one date set. The same year, month and revision are therefore
        /// copied into the price table, yardstick and construction package slots.
        /// </summary>
        public PriceTableCategoriesAndKinds(StandardCategoryEntity priceTableStandardCategory)
        {
            if (priceTableStandardCategory is null) { throw new ArgumentNullException(); }
            // A category that is not an in-house standard throws a plain Exception with no
            // message, and nothing is assigned.
            if (priceTableStandardCategory.IsOriginalPriceTableStandard() is false) { throw new Exception(); }

            PriceTableYear = priceTableStandardCategory.Year;
            PriceTableMonth = priceTableStandardCategory.Month;
            PriceTableRevision = priceTableStandardCategory.Revision;
            PriceTableOrdererCategoryCode = priceTableStandardCategory.OrdererCategoryCode;
            PriceTableStandardCategoryCode = priceTableStandardCategory.StandardCategoryCode;

            YardstickYear = priceTableStandardCategory.Year;
            YardstickMonth = priceTableStandardCategory.Month;
            YardstickRevision = priceTableStandardCategory.Revision;

            ConstructionPackageYear = priceTableStandardCategory.Year;
            ConstructionPackageMonth = priceTableStandardCategory.Month;
            ConstructionPackageRevision = priceTableStandardCategory.Revision;
        }

        /// <summary>
        /// Joins the yardstick date set with the price table's orderer and scale codes. The
        /// yardstick fields supply only the date part.
        /// </summary>
        public StandardCategoryEntity GetYardstickStandard()
        {
            return new StandardCategoryEntity(YardstickYear, YardstickMonth, YardstickRevision,
                                              PriceTableOrdererCategoryCode,
                                              PriceTableStandardCategoryCode);
        }

        /// <summary>
        /// Machine operation uses exactly the yardstick standard, so any change to
        /// GetYardstickStandard changes both.
        /// </summary>
        public StandardCategoryEntity GetMachineOperationStandard()
        {
            return GetYardstickStandard();
        }

        /// <summary>
        /// Same assembly as the yardstick standard, but with the construction package year, month
        /// and revision.
        /// </summary>
        public StandardCategoryEntity GetConstructionPackageStandard()
        {
            return new StandardCategoryEntity(ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision,
                                              PriceTableOrdererCategoryCode,
                                              PriceTableStandardCategoryCode);
        }
    }
}
