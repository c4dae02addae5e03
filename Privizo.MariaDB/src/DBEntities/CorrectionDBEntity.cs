/*
 * Places a correction code under a correction year, month and revision with two long values, a
 * priority and a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class CorrectionDBEntity : CommonColumnDBEntity
    {
        public string CorrectionYear { get; set; }

        public string CorrectionMonth { get; set; }

        public short CorrectionRevision { get; set; }

        public string CorrectionCode { get; set; }

        public long Priority { get; set; }
        public long DisplayOrder { get; set; }
    }
}
