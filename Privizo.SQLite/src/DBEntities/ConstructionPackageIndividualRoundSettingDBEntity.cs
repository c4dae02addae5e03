/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageIndividualRoundSettingDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public short RoundSettingSequence { get; set; }
        public string RoundSettingItemKey { get; set; }
        public string RoundFormula { get; set; }
    }
}
