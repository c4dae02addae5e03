/*
 * Input value formulas for one condition node of a construction package. It holds the formulas for
 * the default value, the placeholder value and the input check.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageConditionInputValueDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageCode { get; set; }
        public string ConditionCode { get; set; }
        public long Node { get; set; }
        /// <summary>
        /// All three formulas are strings and are not parsed here.
        /// </summary>
        public string DefaultInputValueFormula { get; set; }
        public string PlaceHolderValueFormula { get; set; }
        public string InputCheckFormula { get; set; }
    }
}
