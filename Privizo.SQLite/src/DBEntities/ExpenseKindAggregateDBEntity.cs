/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ExpenseKindAggregateDBEntity : BaseDBEntity
    {
        public string ExpenseKindAggregateCode { get; set; }
        public string ExpenseKindAggregateName { get; set; }
        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
        public short ExpenseKindAggregateType { get; set; }
    }
}
