/*
 * Row of M_OriginalPriceTableFixedSurveyUnitPrices in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_OriginalPriceTableFixedSurveyUnitPrices. There is at most one fixed survey
    /// unit price per price table code, since that code is the only key.
    /// </summary>
    [Table("M_OriginalPriceTableFixedSurveyUnitPrices")]
    public class OriginalPriceTableFixedSurveyUnitPriceDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string PriceTableCode { get; set; }

        /// <summary>
        /// Stored as text rather than as a decimal.
        /// </summary>
        public string FixedSurveyUnitPrice { get; set; }
    }
}
