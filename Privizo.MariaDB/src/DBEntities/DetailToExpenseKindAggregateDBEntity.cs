/*
 * Links an expense kind aggregate code under its year, month and revision to a short default
 * setting; it derives from BaseDBEntity.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class DetailToExpenseKindAggregateDBEntity : BaseDBEntity
    {
        public string ExpenseKindAggregateYear { get; set; }

        public string ExpenseKindAggregateMonth { get; set; }

        public short ExpenseKindAggregateRevision { get; set; }

        public string ExpenseKindAggregateCode { get; set; }
        public short DefaultSetting { get; set; }
    }
}
