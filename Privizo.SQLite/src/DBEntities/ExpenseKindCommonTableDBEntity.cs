/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ExpenseKindCommonTableDBEntity : BaseDBEntity
    {
        public string CommonTableCode { get; set; }
        public string CommonTableNumber { get; set; }
        public string CommonTableTitle { get; set; }
        public long DisplayOrder { get; set; }
    }
}
