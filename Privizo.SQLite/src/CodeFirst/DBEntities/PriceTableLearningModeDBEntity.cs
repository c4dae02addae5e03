/*
 * Row of M_PriceTableLearningModes in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_PriceTableLearningModes. It is keyed like a learning condition but without
    /// the condition code and node. For each version, category pair and price table code it stores
    /// a mode, a recommended mode and an update date.
    /// </summary>
    [Table("M_PriceTableLearningModes")]
    public class PriceTableLearningModeDBEntity : BaseDBEntity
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

        /// <summary>
        /// Mode and RecommendMode are plain ints here, with no enum attached.
        /// </summary>
        public int Mode { get; set; }

        public int RecommendMode { get; set; }

        /// <summary>
        /// The update date is text, not a DateTime as in the price table and recent file rows.
        /// </summary>
        public string UpdateDate { get; set; }
    }
}
