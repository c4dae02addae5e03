/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class AutoDownloadSettingOrdererDBEntity : BaseDBEntity
    {
        public string OrdererCode { get; set; }
        public string OrdererName { get; set; }
    }
}
