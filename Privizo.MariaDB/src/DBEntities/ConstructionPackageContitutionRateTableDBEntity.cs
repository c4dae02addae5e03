/*
 * Constitution rate table row of a construction package, found by constitution sequence. It holds
 * a standard unit price text, an adjustment numerator and denominator, remarks and a display
 * order.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageContitutionRateTableDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageCode { get; set; }
        public long ConstitutionSequence { get; set; }
        /// <summary>
        /// A string, unlike the decimal UnitPrice on the deployment and detail entities.
        /// </summary>
        public string StandardUnitPrice { get; set; }
        /// <summary>
        /// The pair is kept as two decimals. For example, 3 and 4 are stored as they are, not as
        /// 0.75.
        /// </summary>
        public decimal AdjustmentNumerator { get; set; }
        public decimal AdjustmentDenominator { get; set; }
        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
    }
}
