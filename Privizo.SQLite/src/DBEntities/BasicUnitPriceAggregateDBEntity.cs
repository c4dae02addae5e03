/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;
using Privizo.Types;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceAggregateDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceAggregateCategoryCode { get; set; }
        public string BasicUnitPriceAggregateCategoryName { get; set; }
        public BasicUnitPriceType BasicUnitPriceType { get; set; }
        public long DisplayOrder { get; set; }
    }
}
