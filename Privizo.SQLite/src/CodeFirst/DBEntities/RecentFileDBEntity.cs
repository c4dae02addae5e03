/*
 * Row of M_RecentFiles in a user store (Entity Framework).
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps a row of M_RecentFiles keyed by file path. It holds the construction price and direct
    /// construction cost as text, plus an update date.
    /// </summary>
    [Table("M_RecentFiles")]
    public class RecentFileDBEntity : BaseDBEntity
    {
        /// <summary>
        /// The whole path string is the key, so two differently spelled paths to the same file form
        /// two separate rows.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string FilePath { get; set; }

        public string ConstructionPrice { get; set; }

        public string DirectConstructionCost { get; set; }

        public DateTime UpdateDate { get; set; }
    }
}
