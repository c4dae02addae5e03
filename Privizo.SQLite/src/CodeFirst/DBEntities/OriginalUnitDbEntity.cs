/*
 * Row of M_OriginalUnits in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    [Table("M_OriginalUnits")]
    public class OriginalUnitDbEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string Unit { get; set; }

        public int DisplayOrder { get; set; }
    }
}
