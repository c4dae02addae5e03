/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageFreeLoanMachineValuationDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public long ConstitutionSequence { get; set; }
        public string ConstitutionItemKey { get; set; }
        public short FormulaType { get; set; }
        public long FormulaSequence { get; set; }
        public string Formula { get; set; }
        public string RoundFormula { get; set; }
    }
}
