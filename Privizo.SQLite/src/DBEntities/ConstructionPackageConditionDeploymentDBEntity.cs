/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageConditionDeploymentDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public string TargetPriceTableCode { get; set; }
        public string TargetPriceTableType { get; set; }
        public string TargetConditionCode { get; set; }
        public string TargetConditionItemCode { get; set; }
        public string TextInputValue { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public string Name { get; set; }
        public string StandardName { get; set; }
        public string Unit { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
    }
}
