/*
 * Describes an expense kind aggregate code under a year, month and revision: its name, remarks,
 * long display order and a short type.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindAggregateDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindAggregateYear { get; set; }

        public string ExpenseKindAggregateMonth { get; set; }

        public short ExpenseKindAggregateRevision { get; set; }

        public string ExpenseKindAggregateCode { get; set; }
        public string ExpenseKindAggregateName { get; set; }
        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
        public short ExpenseKindAggregateType { get; set; }
    }
}
