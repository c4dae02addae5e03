/*
 * Describes a correction code: its name, icon file name, type, target, remarks, a name pattern and
 * an int priority.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class CorrectionCodeDBEntity : CommonColumnDBEntity
    {
        public string CorrectionCode { get; set; }
        public string CorrectionName { get; set; }
        public string CorrectionIconFileName { get; set; }
        public string CorrectionType { get; set; }
        public short CorrectionTarget { get; set; }
        public string Remarks { get; set; }
        public bool CanNotPDFMatching { get; set; }
        public string CorrectionNameRegex { get; set; }
        /// <summary>
        /// An int, while CorrectionDBEntity.Priority is a long.
        /// </summary>
        public int PriorityOrder { get; set; }
    }
}
