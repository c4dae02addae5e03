/*
 * Aggregate category row with a code, a name, a type and a display order. Unlike most basic unit
 * price entities, it has no year, month or revision fields.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public sealed class BasicUnitPriceAggregateDBEntity : CommonColumnDBEntity
    {
        public string BasicUnitPriceAggregateCategoryCode { get; set; }
        public string BasicUnitPriceAggregateCategoryName { get; set; }
        public short BasicUnitPriceType { get; set; }
        public long DisplayOrder { get; set; }
    }
}
