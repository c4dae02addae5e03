/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.ConstructionPackageStandardCategoryDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.ConstructionPackages;

public class ConstructionPackageStandardCategoryEntity : CommonColumnEntity
{
    public string ConstructionPackageYear { get; set; } = null!;
    public string ConstructionPackageMonth { get; set; } = null!;
    public short ConstructionPackageRevision { get; set; }
    public string ConstructionPackageOrdererCategoryCode { get; set; } = null!;
    public string ConstructionPackageStandardCategoryCode { get; set; } = null!;
    public string ConstructionPackageStandardCategoryName { get; set; } = null!;
    public long DisplayOrder { get; set; }
}
