/*
 * Describes an expense kind common table per year, month, revision and category: code, number,
 * title and display order.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindCommonTableDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string CommonTableCode { get; set; }

        /// <summary>
        /// A string, so in ordinal comparison "10" sorts before "9".
        /// </summary>
        public string CommonTableNumber { get; set; }

        public string CommonTableTitle { get; set; }
        public long DisplayOrder { get; set; }
    }
}
