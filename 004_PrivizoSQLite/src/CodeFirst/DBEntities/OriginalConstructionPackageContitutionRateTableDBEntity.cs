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
    [Table("M_OriginalConstructionPackageContitutionRateTables")]
    public class OriginalConstructionPackageContitutionRateTableDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        public string StandardUnitPrice { get; set; }

        public string AdjustmentNumerator { get; set; }

        public string AdjustmentDenominator { get; set; }

        public string Remarks { get; set; }

        public long DisplayOrder { get; set; }

        /// <summary>The row as the master's rate table of a package gives it (the adjustment kept as text here is a number there).</summary>
        public ConstructionPackageContitutionRateTableDBEntity ToRateTable()
        {
            return new ConstructionPackageContitutionRateTableDBEntity
            {
                ConstructionPackageCode = this.PriceTableCode,
                StandardUnitPrice = this.StandardUnitPrice,
                AdjustmentNumerator = decimal.Parse(this.AdjustmentNumerator, CultureInfo.InvariantCulture),
                AdjustmentDenominator = decimal.Parse(this.AdjustmentDenominator, CultureInfo.InvariantCulture),
                Remarks = this.Remarks,
                DisplayOrder = this.DisplayOrder,
            };
        }
    }
}
