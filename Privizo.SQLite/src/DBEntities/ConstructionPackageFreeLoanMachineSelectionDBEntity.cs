/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageFreeLoanMachineSelectionDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public long ConstitutionSequence { get; set; }
        public string ConstitutionItemKey { get; set; }
        public string ExpenseKindAggregateCode { get; set; }
        public string SelectionFormula { get; set; }
    }
}
