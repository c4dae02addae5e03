/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageCommonTableCellDBEntity : BaseDBEntity
    {
        public string CommonTableCode { get; set; }
        public string CommonTableCell { get; set; }
        public short CommonTableCellType { get; set; }
        public string CommonTableCellValue { get; set; }
    }
}
