/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ExpenseKindApplicationTypeDBEntity : BaseDBEntity
    {
        public string ExpenseKindCode { get; set; }
        public short Sequence { get; set; }
        public string ApplicationTypeName { get; set; }
    }
}
