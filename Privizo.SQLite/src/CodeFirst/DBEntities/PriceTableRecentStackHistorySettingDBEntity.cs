/*
 * Row of M_PriceTableRecentStackHistorySettings in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps a row of M_PriceTableRecentStackHistorySettings, holding a MaxItems count for each
    /// sequence number.
    /// </summary>
    [Table("M_PriceTableRecentStackHistorySettings")]
    public class PriceTableRecentStackHistorySettingDBEntity : BaseDBEntity
    {
        /// <summary>
        /// The sequence is assigned in code rather than generated by the store.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Sequence { get; set; }

        public int MaxItems { get; set; }
    }
}
