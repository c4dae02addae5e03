/*
 * Row of M_OriginalPriceTableHierarchies in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one node of M_OriginalPriceTableHierarchies, a tree kept for each standard category
    /// code. Each row names its parent through ParentNode and carries an element type, a category
    /// code and name, a price table code and a display order.
    /// </summary>
    [Table("M_OriginalPriceTableHierarchies")]
    public class OriginalPriceTableHierarchyDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string StandardCategoryCode { get; set; }

        /// <summary>
        /// The node number is set in code, not generated by the store. It is unique only together
        /// with StandardCategoryCode, so two categories can both use the same node number.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 1)]
        public long Node { get; set; }

        public long ParentNode { get; set; }

        public short ElementType { get; set; }

        public string CategoryCode { get; set; }

        public string CategoryName { get; set; }

        public string PriceTableCode { get; set; }

        public long DisplayOrder { get; set; }
    }
}
