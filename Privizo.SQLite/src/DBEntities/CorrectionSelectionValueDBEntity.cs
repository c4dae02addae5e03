/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class CorrectionSelectionValueDBEntity : BaseDBEntity
    {
        public string CorrectionCode { get; set; }
        public short SelectionSequence { get; set; }
        public string SelectionValue { get; set; }
        public string SelectionDisplayValue { get; set; }
        public string SelectionIconFileName { get; set; }
        public long DisplayOrder { get; set; }
    }
}
