/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageOrdererCategoryDBEntity : BaseDBEntity
    {
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageOrdererCategoryName { get; set; }
        public long DisplayOrder { get; set; }
    }
}
