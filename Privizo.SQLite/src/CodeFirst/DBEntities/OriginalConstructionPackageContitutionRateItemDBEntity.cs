/*
 * Row of M_OriginalConstructionPackageContitutionRateItems in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    [Table("M_OriginalConstructionPackageContitutionRateItems")]
    public class OriginalConstructionPackageContitutionRateItemDBEntity : BaseDBEntity
    {
        /// <summary>
        /// The composite key is PriceTableCode then ConstitutionItemKey, both strings. Delete in
        /// the price-table context selects these rows by PriceTableCode.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        [Key]
        [Column(Order = 1)]
        public string ConstitutionItemKey { get; set; }

        public string ConstitutionDisplayCode { get; set; }

        public string ConstitutionNotationCode { get; set; }

        /// <summary>
        /// The rate is held as a string, not a number, and stored as TEXT in the table.
        /// </summary>
        public string MachineLaborMaterialConstitutionRate { get; set; }

        public string ReferenceType { get; set; }

        /// <summary>
        /// The formulas and the reference code formula are all held as text.
        /// </summary>
        public string StandardAreaUnitPriceFormula { get; set; }

        public string EstimateAreaReferenceCodeFormula { get; set; }

        public string EstimateAreaUnitPriceFormula { get; set; }

        public string EstimateAreaUnitPriceRoundFormula { get; set; }

        public string RepresentativeMachineLaborMaterialStandardName { get; set; }

        /// <summary>
        /// Maps decimal to the NUMERIC column; the numerator and denominator are stored separately.
        /// </summary>
        public decimal AdjustmentNumerator { get; set; }

        public decimal AdjustmentDenominator { get; set; }

        /// <summary>
        /// Declared as long, matching the INTEGER DisplayOrder column.
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
