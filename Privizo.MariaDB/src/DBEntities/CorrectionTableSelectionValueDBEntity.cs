/*
 * Stores one cell of a correction code's table under a correction year, month and revision: a cell
 * string, a short cell type, a value and an icon file name.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class CorrectionTableSelectionValueDBEntity : CommonColumnDBEntity
    {
        public string CorrectionYear { get; set; }

        public string CorrectionMonth { get; set; }

        public short CorrectionRevision { get; set; }

        public string CorrectionCode { get; set; }
        public string Cell { get; set; }
        public short CellType { get; set; }

        public string CellValue { get; set; }

        public string CellIconFileName { get; set; }
    }
}
