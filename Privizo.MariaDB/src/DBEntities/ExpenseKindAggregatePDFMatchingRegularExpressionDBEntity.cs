/*
 * Maps a numbered pattern string to an expense kind aggregate code for one year, month and
 * revision; the pattern is kept as text and not compiled here.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindAggregateYear { get; set; }

        public string ExpenseKindAggregateMonth { get; set; }

        public short ExpenseKindAggregateRevision { get; set; }
        public short ExpenseKindAggregateRegexSequence { get; set; }

        public string ExpenseKindAggregateRegex { get; set; }

        public string ExpenseKindAggregateCode { get; set; }
    }
}
