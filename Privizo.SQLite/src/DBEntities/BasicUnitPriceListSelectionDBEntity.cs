/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceListSelectionDBEntity : BaseDBEntity
    {
        public int Level { get; set; }
        public long Node { get; set; }
        public string CategoryName { get; set; }
    }
}
