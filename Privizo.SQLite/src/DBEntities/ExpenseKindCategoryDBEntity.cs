/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ExpenseKindCategoryDBEntity : BaseDBEntity
    {
        public string ExpenseKindCategoryCode { get; set; }
        public string ExpenseKindCategoryName { get; set; }
        public long DisplayOrder { get; set; }
    }
}
