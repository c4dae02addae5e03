/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class CorrectionYearsDBEntity : BaseDBEntity
    {
        public string CorrectionYear { get; set; }
        public string CorrectionMonth { get; set; }
        public short CorrectionRevision { get; set; }
    }
}
