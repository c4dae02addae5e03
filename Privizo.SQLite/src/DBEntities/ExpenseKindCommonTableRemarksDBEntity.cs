/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ExpenseKindCommonTableRemarksDBEntity : BaseDBEntity
    {
        public string CommonTableCode { get; set; }
        public short CommonTableRemarksSequence { get; set; }
        public string Remarks { get; set; }
    }
}
