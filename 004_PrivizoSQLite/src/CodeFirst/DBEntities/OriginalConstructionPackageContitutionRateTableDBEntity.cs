/*
 * Row of M_OriginalConstructionPackageContitutionRateTables in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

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
    }
}
