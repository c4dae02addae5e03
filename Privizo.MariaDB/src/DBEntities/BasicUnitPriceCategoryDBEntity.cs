/*
 * Category row that pairs a category code and name with one year, month and revision, plus a
 * display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public sealed class BasicUnitPriceCategoryDBEntity : CommonColumnDBEntity
    {
        /// <summary>
        /// Year and month are strings, so any padding or format is whatever the stored data holds.
        /// </summary>
        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        /// <summary>
        /// A short, so the highest revision it can hold is 32767.
        /// </summary>
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        public string BasicUnitPriceCategoryName { get; set; }
        public long DisplayOrder { get; set; }
    }
}
