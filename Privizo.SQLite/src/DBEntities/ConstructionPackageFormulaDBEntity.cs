/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageFormulaDBEntity : BaseDBEntity
    {
        public short FormulaType { get; set; }
        public long FormulaSequence { get; set; }
        public string Formula { get; set; }
        public string RoundInheritedType { get; set; }
        public string RoundFormula { get; set; }
    }
}
