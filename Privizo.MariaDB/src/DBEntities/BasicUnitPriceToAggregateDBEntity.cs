/*
 * Link row from a basic unit price category to an aggregate category code, with a default flag and
 * a display order. It derives from BaseDBEntity instead of CommonColumnDBEntity.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public sealed class BasicUnitPriceToAggregateDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        public string BasicUnitPriceAggregateCategoryCode { get; set; }
        /// <summary>
        /// A bool here, while the DefaultSetting of the correction and expense kind link entities
        /// is a short.
        /// </summary>
        public bool DefaultSetting { get; set; }
        public long DisplayOrder { get; set; }
    }
}
