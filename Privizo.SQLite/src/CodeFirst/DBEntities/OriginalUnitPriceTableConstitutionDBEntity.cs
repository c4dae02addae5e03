/*
 * Row of M_OriginalUnitPriceTableConstitutions in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one constitution line of a user price table in M_OriginalUnitPriceTableConstitutions.
    /// Names, codes, the reference type and formula, and the quantity, unit, unit price, price and
    /// summary are all kept as text.
    /// </summary>
    [Table("M_OriginalUnitPriceTableConstitutions")]
    public class OriginalUnitPriceTableConstitutionDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        /// <summary>
        /// The sequence is set in code. Together with PriceTableCode it forms the two-part key
        /// shared by the per-line price, quantity, rate, unit price, year and special constitution
        /// rows.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 1)]
        public short ConstitutionSequence { get; set; }

        public string ConstitutionDisplayCode { get; set; }

        public string ConstitutionNotationCode { get; set; }

        public string ConstitutionName { get; set; }

        public string ConstitutionStandardName { get; set; }

        public string ReferenceType { get; set; }

        public string ReferenceCodeFormula { get; set; }

        public string Quantity { get; set; }

        public string Unit { get; set; }

        public string UnitPrice { get; set; }

        /// <summary>
        /// Price, like Quantity and UnitPrice, is a string here rather than a decimal.
        /// </summary>
        public string Price { get; set; }

        public string Summary { get; set; }

        public long DisplayOrder { get; set; }
    }
}
