/*
 * Orderer category row with a code, a name and a display order under one year, month and revision.
 * Unlike the other construction package entities, it has no standard category code.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageOrdererCategoryDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageOrdererCategoryName { get; set; }
        public long DisplayOrder { get; set; }
    }
}
