/*
 * Row of M_BasicUnitPriceRecentStackedItems in a user store (Entity Framework).
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    [Table("M_BasicUnitPriceRecentStackedItems")]
    public class BasicUnitPriceRecentStackedItemDBEntity : BaseDBEntity
    {
        /// <summary>
        /// Code and Kind form a composite key. Entity Framework needs the Column orders to rank its
        /// parts, and Find takes Code then Kind.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string Code { get; set; }

        public string DisplayCode { get; set; }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 1)]
        public int Kind { get; set; }

        /// <summary>
        /// Stored in a TEXT column; the provider converts it to and from DateTime.
        /// </summary>
        public DateTime LatestStackedDateTime { get; set; }
    }
}
