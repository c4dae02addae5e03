/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageConditionInheritedConditionDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public string ConditionCode { get; set; }
        public string ConditionItemCode { get; set; }
        public string InheritedPriceTableType { get; set; }
        public string InheritedPriceTableCode { get; set; }
        public string InheritedConditionCode { get; set; }
        public string InheritedConditionItemCode { get; set; }
    }
}
