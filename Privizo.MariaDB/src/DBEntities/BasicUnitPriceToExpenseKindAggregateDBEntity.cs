/*
 * Link row from one basic unit price to an expense kind aggregate code, with a short
 * DefaultSetting. It derives from BaseDBEntity like the other link entities.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public sealed class BasicUnitPriceToExpenseKindAggregateDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public string ExpenseKindAggregateCode { get; set; }
        public short DefaultSetting { get; set; }
    }
}
