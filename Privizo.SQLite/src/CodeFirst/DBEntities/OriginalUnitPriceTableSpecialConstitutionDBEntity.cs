/*
 * Row of M_OriginalUnitPriceTableSpecialConstitutions in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_OriginalUnitPriceTableSpecialConstitutions. For one constitution line it
    /// holds a basic unit price type and a basic unit price aggregate category code.
    /// </summary>
    [Table("M_OriginalUnitPriceTableSpecialConstitutions")]
    public class OriginalUnitPriceTableSpecialConstitutionDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 1)]
        public short ConstitutionSequence { get; set; }

        /// <summary>
        /// A short number, unlike the text input types of the other per-line rows.
        /// </summary>
        public short BasicUnitPriceType { get; set; }

        public string BasicUnitPriceAggregateCategoryCode { get; set; }
    }
}
