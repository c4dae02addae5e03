/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceHierarchyDBEntity : BaseDBEntity
    {
        public long Node { get; set; }
        public long ParentNode { get; set; }
        public short ElementType { get; set; }
        public string CategoryCode { get; set; }
        public string CategoryName { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public long DisplayOrder { get; set; }

        /// <summary>
        /// Values of ElementType (the same as Privizo.Types.BasicUnitPriceElementType).
        /// </summary>
        public enum ElementTypes
        {
            None = 0,
            Category = 1,
            BasicUnitPrice = 2,
        }
    }
}
