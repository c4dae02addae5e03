/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class CorrectionCodeDBEntity : BaseDBEntity
    {
        public string CorrectionCode { get; set; }
        public string CorrectionName { get; set; }
        public string CorrectionIconFileName { get; set; }
        public string CorrectionType { get; set; }
        public short CorrectionTarget { get; set; }
        public string Remarks { get; set; }
        public bool CanNotPDFMatching { get; set; }
        public string CorrectionNameRegex { get; set; }
        public int PriorityOrder { get; set; }
    }
}
