/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class CorrectionTargetBasicUnitPriceTypeDBEntity : BaseDBEntity
    {
        public string CorrectionCode { get; set; }
        public short TargetBasicUnitPriceTypeSequence { get; set; }
        public short TargetBasicUnitPriceType { get; set; }
    }
}
