/*
 * Lists one numbered selection for a correction code: its stored value, icon file name, display
 * text and long display order, under a correction year, month and revision.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class CorrectionSelectionValueDBEntity : CommonColumnDBEntity
    {
        public string CorrectionYear { get; set; }

        public string CorrectionMonth { get; set; }

        public short CorrectionRevision { get; set; }

        public string CorrectionCode { get; set; }
        public short SelectionSequence { get; set; }

        public string SelectionValue { get; set; }

        public string SelectionIconFileName { get; set; }

        public string SelectionDisplayValue { get; set; }
        public long DisplayOrder { get; set; }
    }
}
