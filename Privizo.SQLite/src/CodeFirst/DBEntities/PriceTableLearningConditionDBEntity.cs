/*
 * Row of M_PriceTableLearningConditions in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_PriceTableLearningConditions under an eight-part key: year, month,
    /// revision, orderer category, standard category, price table code, condition code and node.
    /// For each such key the row stores a text input value and a basic unit price code with its
    /// names, unit, unit price and quantity.
    /// </summary>
    [Table("M_PriceTableLearningConditions")]
    public class PriceTableLearningConditionDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string Year { get; set; }

        [Key]
        [Column(Order = 1)]
        public string Month { get; set; }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 2)]
        public short Revision { get; set; }

        [Key]
        [Column(Order = 3)]
        public string OrdererCategoryCode { get; set; }

        [Key]
        [Column(Order = 4)]
        public string StandardCategoryCode { get; set; }

        [Key]
        [Column(Order = 5)]
        public string PriceTableCode { get; set; }

        [Key]
        [Column(Order = 6)]
        public string ConditionCode { get; set; }

        /// <summary>
        /// The node is set in code, not by the store. Rows that share every other key value are
        /// told apart only by their node.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 7)]
        public long Node { get; set; }

        public string TextInputValue { get; set; }

        public string BasicUnitPriceCode { get; set; }

        public string Name { get; set; }

        public string StandardName { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// UnitPrice is a decimal while Quantity is text, so the two are read in different ways.
        /// </summary>
        public decimal UnitPrice { get; set; }

        public string Quantity { get; set; }
    }
}
