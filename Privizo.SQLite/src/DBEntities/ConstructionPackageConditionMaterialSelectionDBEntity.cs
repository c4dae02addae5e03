/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageConditionMaterialSelectionDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public string ConditionCode { get; set; }
        public string ConditionItemCode { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public string RecommendFormula { get; set; }
        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
    }
}
