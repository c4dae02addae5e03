/*
 * Row of M_OriginalUnitPriceTableConstitutionRates in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_OriginalUnitPriceTableConstitutionRates. For one constitution line it
    /// holds the rate's input type, formula and rounding formula as text.
    /// </summary>
    [Table("M_OriginalUnitPriceTableConstitutionRates")]
    public class OriginalUnitPriceTableConstitutionRateDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        /// <summary>
        /// The sequence is set in code, so at most one rate row exists per price table code and
        /// constitution sequence.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 1)]
        public short ConstitutionSequence { get; set; }

        public string InputType { get; set; }

        public string Formula { get; set; }

        public string RoundFormula { get; set; }
    }
}
