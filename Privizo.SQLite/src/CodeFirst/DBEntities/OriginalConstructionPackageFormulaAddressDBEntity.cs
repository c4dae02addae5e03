/*
 * Row of M_OriginalConstructionPackageFormulaAddresses in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_OriginalConstructionPackageFormulaAddresses. For a price table code it
    /// records a package year, month and revision and an orderer and a standard category code.
    /// These are the same five values that lead the keys of the original formula and formula type
    /// tables.
    /// </summary>
    [Table("M_OriginalConstructionPackageFormulaAddresses")]
    public class OriginalConstructionPackageFormulaAddressDBEntity : BaseDBEntity
    {
        /// <summary>
        /// This is the only key column, so each price table code holds one such set of five values.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        public string ConstructionPackageYear { get; set; }

        public string ConstructionPackageMonth { get; set; }

        public short ConstructionPackageRevision { get; set; }

        public string ConstructionPackageOrdererCategoryCode { get; set; }

        public string ConstructionPackageStandardCategoryCode { get; set; }
    }
}
