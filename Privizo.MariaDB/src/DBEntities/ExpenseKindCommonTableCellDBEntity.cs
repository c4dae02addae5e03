/*
 * Stores one cell of an expense kind common table, under year, month, revision, category and table
 * code, as a cell string, short type and string value.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindCommonTableCellDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string CommonTableCode { get; set; }

        public string CommonTableCell { get; set; }
        public short CommonTableCellType { get; set; }

        public string CommonTableCellValue { get; set; }
    }
}
