/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageFormulaTypeDBEntity : BaseDBEntity
    {
        public short FormulaType { get; set; }
        public string FormulaTypeName { get; set; }
        public string DisplayFormula { get; set; }
        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
    }
}
