/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageConditionInputValueDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public string ConditionCode { get; set; }
        public long Node { get; set; }
        public string DefaultInputValueFormula { get; set; }
        public string PlaceHolderValueFormula { get; set; }
        public string InputCheckFormula { get; set; }
    }
}
