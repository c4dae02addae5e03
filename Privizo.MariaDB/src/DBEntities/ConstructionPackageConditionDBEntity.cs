/*
 * Condition row of a construction package, placed by Node and ParentNode values. It holds display
 * and item codes, a title and alias, an input type, conversion data, a recommendation formula, a
 * matching flag, an annotation and a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageConditionDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageCode { get; set; }
        public string ConditionCode { get; set; }
        /// <summary>
        /// Both are plain longs with no checks here. Any parent link between rows comes only from
        /// the stored data.
        /// </summary>
        public long Node { get; set; }
        public long ParentNode { get; set; }
        public string ConditionItemDisplayCode { get; set; }
        public string ConditionItemCode { get; set; }
        public string ConditionTitle { get; set; }
        public string ConditionTitleAlias { get; set; }
        /// <summary>
        /// Text rather than a number or enum, so any string is accepted.
        /// </summary>
        public string InputType { get; set; }
        public string ConditionConvertData { get; set; }
        public string RecommendFormula { get; set; }
        /// <summary>
        /// Defaults to false when the column is not set.
        /// </summary>
        public bool CanNotPDFMatching { get; set; }
        public string Annotation { get; set; }
        public long DisplayOrder { get; set; }
    }
}
