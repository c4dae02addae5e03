/*
 * Correction condition row of a construction package, numbered by a short sequence. It holds a
 * target constitution sequence and formulas for the target basic unit price code, the correction
 * code and the correction value.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageCorrectionConditionDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageCode { get; set; }
        public short CorrectionConditionSequence { get; set; }
        /// <summary>
        /// A short here, while ConstitutionSequence on the path and rate entities is a long.
        /// </summary>
        public short CorrectionTargetConstitutionSequence { get; set; }
        /// <summary>
        /// All three formulas are strings that this class does not evaluate.
        /// </summary>
        public string CorrectionTargetBasicUnitPriceCodeFormula { get; set; }
        public string CorrectionCodeFormula { get; set; }
        public string CorrectionValueFormula { get; set; }
    }
}
