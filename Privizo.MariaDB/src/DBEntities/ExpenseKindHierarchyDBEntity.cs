/*
 * Places an element into an expense kind hierarchy per year, month, revision and category, with
 * Node, ParentNode, a short element type, a category code and name, an expense kind code and a
 * display order.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindHierarchyDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }
        public long Node { get; set; }
        public long ParentNode { get; set; }
        public short ElementType { get; set; }

        public string CategoryCode { get; set; }

        public string CategoryName { get; set; }

        public string ExpenseKindCode { get; set; }
        public long DisplayOrder { get; set; }
    }
}
