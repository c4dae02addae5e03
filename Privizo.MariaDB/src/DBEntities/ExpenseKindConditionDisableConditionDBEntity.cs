/*
 * Lists, by short sequence, disable condition formulas for an expense kind, each naming a
 * condition code and item code, under year, month, revision and category.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindConditionDisableConditionDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string ExpenseKindCode { get; set; }
        public short DisableConditionSequence { get; set; }

        public string DisableConditionFormula { get; set; }

        public string DisableConditionCode { get; set; }

        public string DisableConditionItemCode { get; set; }
    }
}
