/*
 * Main basic unit price row. It carries the year, month, revision, category code and code shared
 * with the detail, coefficient and conversion entities, plus a display code, several name
 * variants, an aggregate category code and a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public sealed class BasicUnitPriceDBEntity : CommonColumnDBEntity
    {
        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        public string BasicUnitPriceCode { get; set; }
        /// <summary>
        /// A separate property from BasicUnitPriceCode, so the code displayed and the stored code
        /// can differ.
        /// </summary>
        public string BasicUnitPriceDisplayCode { get; set; }
        public string BasicUnitPriceName { get; set; }
        public string BasicUnitPriceNameKana { get; set; }
        public string BasicUnitPriceNameAlias { get; set; }
        public string BasicUnitPriceStandardName { get; set; }
        /// <summary>
        /// Holds a code as text, matching BasicUnitPriceAggregateCategoryCode on the aggregate and
        /// link entities.
        /// </summary>
        public string BasicUnitPriceAggregateCategoryCode { get; set; }
        public long DisplayOrder { get; set; }
    }
}
