/*
 * Free loan machine valuation row of a construction package. It is found by constitution sequence
 * and item key, and holds a formula type, a formula sequence, a formula and a rounding formula.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageFreeLoanMachineValuationDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageCode { get; set; }
        public long ConstitutionSequence { get; set; }
        public string ConstitutionItemKey { get; set; }
        /// <summary>
        /// Uses the same short type and long sequence pair as the formula entity.
        /// </summary>
        public short FormulaType { get; set; }
        public long FormulaSequence { get; set; }
        public string Formula { get; set; }
        public string RoundFormula { get; set; }
    }
}
