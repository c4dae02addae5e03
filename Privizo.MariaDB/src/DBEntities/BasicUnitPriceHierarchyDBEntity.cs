/*
 * Hierarchy row under one year, month, revision and category. Each row has long Node and
 * ParentNode values, a short ElementType, category code and name fields, a BasicUnitPriceCode and
 * a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public sealed class BasicUnitPriceHierarchyDBEntity : CommonColumnDBEntity
    {
        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        /// <summary>
        /// Node and ParentNode are plain longs with no checks here. Any link between rows comes
        /// only from the stored values.
        /// </summary>
        public long Node { get; set; }
        public long ParentNode { get; set; }
        public short ElementType { get; set; }
        public string CategoryCode { get; set; }
        public string CategoryName { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public long DisplayOrder { get; set; }
    }
}
