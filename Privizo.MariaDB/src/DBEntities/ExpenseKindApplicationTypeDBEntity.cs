/*
 * Names a numbered application type for an expense kind, given by year, month, revision, category
 * code and expense kind code.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindApplicationTypeDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string ExpenseKindCode { get; set; }
        public short Sequence { get; set; }

        public string ApplicationTypeName { get; set; }
    }
}
