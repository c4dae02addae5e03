/*
 * Material selection row for a condition item of a construction package. It links it to a basic
 * unit price code and holds a recommendation formula, remarks and a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageConditionMaterialSelectionDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageCode { get; set; }
        public string ConditionCode { get; set; }
        public string ConditionItemCode { get; set; }
        public string BasicUnitPriceCode { get; set; }
        /// <summary>
        /// The formula is plain text, as in the condition entity's own RecommendFormula.
        /// </summary>
        public string RecommendFormula { get; set; }
        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
    }
}
