/*
 * Attaches numbered remark text to an expense kind common table given by year, month, revision,
 * category code and table code.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindCommonTableRemarksDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string CommonTableCode { get; set; }
        public short CommonTableRemarksSequence { get; set; }

        public string Remarks { get; set; }
    }
}
