/*
 * Row of M_OriginalUnitPriceTableConstitutionYears in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_OriginalUnitPriceTableConstitutionYears. For one constitution line it
    /// records a year, month, revision and the basic unit price, order and standard category codes,
    /// none of which are part of the key.
    /// </summary>
    [Table("M_OriginalUnitPriceTableConstitutionYears")]
    public class OriginalUnitPriceTableConstitutionYearDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 1)]
        public short ConstitutionSequence { get; set; }

        public string Year { get; set; }

        public string Month { get; set; }

        /// <summary>
        /// Revision is a short while year and month are strings, the same types the package formula
        /// keys use for a version.
        /// </summary>
        public short Revision { get; set; }

        public string BasicUnitPriceCategoryCode { get; set; }

        public string OrderCategoryCode { get; set; }

        public string StandardCategoryCode { get; set; }
    }
}
