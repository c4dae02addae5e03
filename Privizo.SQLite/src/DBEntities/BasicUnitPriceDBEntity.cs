/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceCode { get; set; }
        public string BasicUnitPriceDisplayCode { get; set; }
        public string BasicUnitPriceName { get; set; }
        public string BasicUnitPriceNameKana { get; set; }
        public string BasicUnitPriceNameAlias { get; set; }
        public string BasicUnitPriceStandardName { get; set; }
        public string BasicUnitPriceAggregateCategoryCode { get; set; }
        public long DisplayOrder { get; set; }
    }
}
