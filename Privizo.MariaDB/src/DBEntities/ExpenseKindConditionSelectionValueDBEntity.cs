/*
 * Stores one selection value string for an expense kind condition given by condition code and
 * Node, under year, month, revision, category and kind code.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindConditionSelectionValueDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string ExpenseKindCode { get; set; }

        public string ConditionCode { get; set; }
        public long Node { get; set; }

        public string SelectionValue { get; set; }
    }
}
