/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceToAggregateDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceAggregateCategoryCode { get; set; }
        public bool DefaultSetting { get; set; }
        public long DisplayOrder { get; set; }
    }
}
