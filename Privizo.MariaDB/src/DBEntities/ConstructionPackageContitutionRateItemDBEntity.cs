/*
 * Constitution rate item row of a construction package, found by constitution sequence and item
 * key. It holds a rate text, a reference type, paired standard-area and estimate-area formulas, a
 * representative name, an adjustment numerator and denominator, and a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageContitutionRateItemDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageCode { get; set; }
        public long ConstitutionSequence { get; set; }
        public string ConstitutionItemKey { get; set; }
        /// <summary>
        /// The rate is held as a string, not a decimal.
        /// </summary>
        public string MachineLaborMaterialConstitutionRate { get; set; }
        public string ReferenceType { get; set; }
        /// <summary>
        /// The six formula fields come in two matching sets, standard area and estimate area, each
        /// with a reference code, a unit price and a rounding formula.
        /// </summary>
        public string StandardAreaReferenceCodeFormula { get; set; }
        public string StandardAreaUnitPriceFormula { get; set; }
        public string StandardAreaUnitPriceRoundFormula { get; set; }
        public string EstimateAreaReferenceCodeFormula { get; set; }
        public string EstimateAreaUnitPriceFormula { get; set; }
        public string EstimateAreaUnitPriceRoundFormula { get; set; }
        public string RepresentativeMachineLaborMaterialStandardName { get; set; }
        /// <summary>
        /// Numerator and denominator are held separately and nothing here divides them, so a zero
        /// denominator is stored as it is.
        /// </summary>
        public decimal AdjustmentNumerator { get; set; }
        public decimal AdjustmentDenominator { get; set; }
        public long DisplayOrder { get; set; }
    }
}
