/*
 * Holds one round formula string for an expense kind, given by year, month, revision, category
 * code and expense kind code.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindLimitPriceRoundFormulaDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string ExpenseKindCode { get; set; }

        public string RoundFormula { get; set; }
    }
}
