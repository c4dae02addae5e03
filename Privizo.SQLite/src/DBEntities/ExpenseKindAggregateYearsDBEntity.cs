/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ExpenseKindAggregateYearsDBEntity : BaseDBEntity
    {
        public string ExpenseKindAggregateYear { get; set; }
        public string ExpenseKindAggregateMonth { get; set; }
        public short ExpenseKindAggregateRevision { get; set; }
    }
}
