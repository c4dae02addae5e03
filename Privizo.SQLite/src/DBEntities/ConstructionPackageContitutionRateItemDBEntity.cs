/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    /// <summary>
    /// Shares ConstructionPackageCode, ConstitutionSequence and the adjustment pair with
    /// ConstructionPackageContitutionRateTableDBEntity. It adds ConstitutionItemKey and the
    /// formulas for each item.
    /// </summary>
    public sealed class ConstructionPackageContitutionRateItemDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public long ConstitutionSequence { get; set; }
        public string ConstitutionItemKey { get; set; }
        public string MachineLaborMaterialConstitutionRate { get; set; }
        public string ReferenceType { get; set; }
        /// <summary>
        /// The standard-area and estimate-area columns come in matching triples of reference code,
        /// unit price and round formula. All six are kept as formula text, not as numbers.
        /// </summary>
        public string StandardAreaReferenceCodeFormula { get; set; }
        public string StandardAreaUnitPriceFormula { get; set; }
        public string StandardAreaUnitPriceRoundFormula { get; set; }
        public string EstimateAreaReferenceCodeFormula { get; set; }
        public string EstimateAreaUnitPriceFormula { get; set; }
        public string EstimateAreaUnitPriceRoundFormula { get; set; }
        public string RepresentativeMachineLaborMaterialStandardName { get; set; }
        /// <summary>
        /// The adjustment is held as two decimals, a numerator and a denominator, not as a single
        /// rate.
        /// </summary>
        public decimal AdjustmentNumerator { get; set; }
        public decimal AdjustmentDenominator { get; set; }
        public long DisplayOrder { get; set; }
    }
}
