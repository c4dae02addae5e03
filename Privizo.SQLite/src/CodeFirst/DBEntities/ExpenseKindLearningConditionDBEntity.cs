/*
 * Row of M_ExpenseKindLearningConditions in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    [Table("M_ExpenseKindLearningConditions")]
    public class ExpenseKindLearningConditionDBEntity : BaseDBEntity
    {
        /// <summary>
        /// First of seven key parts. Column Order fixes the order Find expects: year, month,
        /// revision, category, code, condition, node.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string ExpenseKindYear { get; set; }

        [Key]
        [Column(Order = 1)]
        public string ExpenseKindMonth { get; set; }

        /// <summary>
        /// Declared as short here and INTEGER in the table; None makes the caller supply the value.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 2)]
        public short ExpenseKindRevision { get; set; }

        [Key]
        [Column(Order = 3)]
        public string ExpenseKindCategoryCode { get; set; }

        [Key]
        [Column(Order = 4)]
        public string ExpenseKindCode { get; set; }

        [Key]
        [Column(Order = 5)]
        public string ConditionCode { get; set; }

        /// <summary>
        /// Declared as long, matching the INTEGER column, giving one row per node of a condition.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 6)]
        public long Node { get; set; }

        /// <summary>
        /// The only non-key column, stored as TEXT.
        /// </summary>
        public string TextInputValue { get; set; }
    }
}
