/*
 * Coefficient row for a basic unit price. It has the same identifying fields and sequence as the
 * addition rate entity, but holds a symbol, a name and a decimal coefficient.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class BasicUnitPriceCoefficientDBEntity : CommonColumnDBEntity
    {
        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public short BasicUnitPriceSequence { get; set; }
        public string CoefficientSymbol { get; set; }
        public string CoefficientName { get; set; }
        /// <summary>
        /// Decimal holds the stored value exactly, for example 1.15 stays 1.15 rather than becoming
        /// a binary approximation.
        /// </summary>
        public decimal Coefficient { get; set; }
    }
}
