/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class CorrectionInputValueDBEntity : BaseDBEntity
    {
        public string CorrectionCode { get; set; }
        public string DefaultInputValue { get; set; }
        public string PlaceHolderValue { get; set; }
        public string InputCheckFormula { get; set; }
    }
}
