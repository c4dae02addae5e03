/*
 * Unit conversion row for one basic unit price, numbered by BasicUnitPriceUnitSequence. It pairs a
 * unit with a decimal factor and a rounding formula.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class BasicUnitPriceUnitConversionDBEntity : CommonColumnDBEntity
    {
        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public short BasicUnitPriceUnitSequence { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Decimal keeps a factor such as 0.001 exact.
        /// </summary>
        public decimal Factor { get; set; }
        /// <summary>
        /// The formula is plain text; nothing in this class parses it.
        /// </summary>
        public string RoundFormula { get; set; }
    }
}
