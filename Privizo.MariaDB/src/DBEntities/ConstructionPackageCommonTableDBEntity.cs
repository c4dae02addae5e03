/*
 * Header row of a common table under one year, month, revision, orderer category and standard
 * category. It holds a table code, a number, a title and a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageCommonTableDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string CommonTableCode { get; set; }
        /// <summary>
        /// A string, so it can hold text that is not numeric, unlike DisplayOrder.
        /// </summary>
        public string CommonTableNumber { get; set; }
        public string CommonTableTitle { get; set; }
        public long DisplayOrder { get; set; }
    }
}
