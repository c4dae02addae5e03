/*
 * Gives a correction code its default input, placeholder and input check formula strings for one
 * correction year, month and revision.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class CorrectionInputValueDBEntity : CommonColumnDBEntity
    {
        public string CorrectionYear { get; set; }

        public string CorrectionMonth { get; set; }

        public short CorrectionRevision { get; set; }

        public string CorrectionCode { get; set; }

        public string DefaultInputValue { get; set; }

        public string PlaceHolderValue { get; set; }
        public string InputCheckFormula { get; set; }
    }
}
