/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageStandardCategoryDBEntity : BaseDBEntity
    {
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryName { get; set; }
        public long DisplayOrder { get; set; }
    }
}
