/*
 * Names an expense kind category code for one year, month and revision, with a long display order.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindCategoryDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string ExpenseKindCategoryName { get; set; }
        public long DisplayOrder { get; set; }
    }
}
