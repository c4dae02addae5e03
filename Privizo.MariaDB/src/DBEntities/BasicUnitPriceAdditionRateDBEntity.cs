/*
 * Addition rate row for a basic unit price. It carries the year, month, revision, category code
 * and code fields used by most basic unit price entities, plus a sequence, a symbol, a name and
 * the rate.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class BasicUnitPriceAdditionRateDBEntity : CommonColumnDBEntity
    {
        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public short BasicUnitPriceSequence { get; set; }
        public string AdditionSymbol { get; set; }
        public string AdditionName { get; set; }
        /// <summary>
        /// As a decimal, a rate such as 0.05 is held exactly in base 10, which a double cannot do.
        /// </summary>
        public decimal AdditionRate { get; set; }
    }
}
