/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.ConstructionPackageStandardAreaBasicUnitPriceDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.ConstructionPackages;

public class ConstructionPackageStandardAreaBasicUnitPriceEntity : CommonColumnEntity
{
    public string ConstructionPackageYear { get; set; } = null!;
    public string ConstructionPackageMonth { get; set; } = null!;
    public short ConstructionPackageRevision { get; set; }
    public string ConstructionPackageOrdererCategoryCode { get; set; } = null!;
    public string ConstructionPackageStandardCategoryCode { get; set; } = null!;
    public string StandardAreaBasicUnitPriceCode { get; set; } = null!;
    public string StandardAreaBasicUnitPrice { get; set; } = null!;
}
