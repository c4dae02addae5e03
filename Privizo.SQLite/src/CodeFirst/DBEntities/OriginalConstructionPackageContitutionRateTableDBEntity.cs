/*
 * Row of M_OriginalConstructionPackageContitutionRateTables in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;
using Privizo.SQLite.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_OriginalConstructionPackageContitutionRateTables, keyed by PriceTableCode
    /// alone. ToRateTable turns it into the construction package rate-table entity, so a user's own
    /// rate can be handled like one from the master.
    /// </summary>
    [Table("M_OriginalConstructionPackageContitutionRateTables")]
    public class OriginalConstructionPackageContitutionRateTableDBEntity : BaseDBEntity
    {
        /// <summary>
        /// This is the only key column, so the table holds at most one rate row for each price
        /// table code.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        public decimal StandardUnitPrice { get; set; }

        public decimal AdjustmentNumerator { get; set; }

        public decimal AdjustmentDenominator { get; set; }

        public string Remarks { get; set; }

        public long DisplayOrder { get; set; }

        /// <summary>The row as the master's rate table of a package gives it (the standard unit price is text there).</summary>
        public ConstructionPackageContitutionRateTableDBEntity ToRateTable()
        {
            // The price table code becomes ConstructionPackageCode, and the other fields are
            // copied unchanged. StandardUnitPrice is formatted with the invariant culture, so the
            // text always uses a period as its decimal separator whatever the machine locale. For
            // example, 1234.5m becomes "1234.5" and 1234.50m becomes "1234.50", because decimal
            // keeps trailing zeros when formatted.
            return new ConstructionPackageContitutionRateTableDBEntity
            {
                ConstructionPackageCode = this.PriceTableCode,
                StandardUnitPrice = this.StandardUnitPrice.ToString(CultureInfo.InvariantCulture),
                AdjustmentNumerator = this.AdjustmentNumerator,
                AdjustmentDenominator = this.AdjustmentDenominator,
                Remarks = this.Remarks,
                DisplayOrder = this.DisplayOrder,
            };
        }
    }
}
