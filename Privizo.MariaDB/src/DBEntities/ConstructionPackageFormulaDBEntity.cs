/*
 * Formula row for a construction package category. It is numbered by a short FormulaType and a
 * long FormulaSequence, and holds a formula, a rounding inheritance type and a rounding formula.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageFormulaDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        /// <summary>
        /// Together, the type and sequence allow many formulas per type, each with its own
        /// sequence.
        /// </summary>
        public short FormulaType { get; set; }
        public long FormulaSequence { get; set; }
        public string Formula { get; set; }
        /// <summary>
        /// A string rather than a numeric code.
        /// </summary>
        public string RoundInheritedType { get; set; }
        public string RoundFormula { get; set; }
    }
}
