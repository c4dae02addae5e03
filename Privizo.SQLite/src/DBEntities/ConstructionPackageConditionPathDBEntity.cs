/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageConditionPathDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public long ConstitutionSequence { get; set; }
        public long ConditionSequence { get; set; }
        public string ConditionCode { get; set; }
        public string ConditionItemCode { get; set; }
    }
}
