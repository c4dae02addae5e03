/*
 * Holds only the expense kind aggregate year, month and revision that the aggregate entities
 * repeat.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindAggregateYearsDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindAggregateYear { get; set; }

        public string ExpenseKindAggregateMonth { get; set; }

        public short ExpenseKindAggregateRevision { get; set; }
    }
}
