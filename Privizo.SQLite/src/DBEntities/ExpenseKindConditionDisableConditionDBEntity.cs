/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ExpenseKindConditionDisableConditionDBEntity : BaseDBEntity
    {
        public string ExpenseKindCode { get; set; }
        public short DisableConditionSequence { get; set; }
        public string DisableConditionFormula { get; set; }
        public string DisableConditionCode { get; set; }
        public string DisableConditionItemCode { get; set; }
    }
}
