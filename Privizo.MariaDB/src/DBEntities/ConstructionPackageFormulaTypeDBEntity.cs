/*
 * Describes one formula type of a construction package category. It holds a name, a display
 * formula, remarks and a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageFormulaTypeDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        /// <summary>
        /// A short, the same type as FormulaType in the formula and valuation entities.
        /// </summary>
        public short FormulaType { get; set; }
        public string FormulaTypeName { get; set; }
        public string DisplayFormula { get; set; }
        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
    }
}
