/*
 * Lists, by short sequence, the short target basic unit price types for a correction code, with no
 * year, month or revision.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class CorrectionTargetBasicUnitPriceTypeDBEntity : CommonColumnDBEntity
    {
        public string CorrectionCode { get; set; }
        public short TargetBasicUnitPriceTypeSequence { get; set; }
        public short TargetBasicUnitPriceType { get; set; }
    }
}
