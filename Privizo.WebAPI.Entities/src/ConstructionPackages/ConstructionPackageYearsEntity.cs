/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.ConstructionPackageYearsDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.ConstructionPackages;

public class ConstructionPackageYearsEntity : CommonColumnEntity
{
    public string ConstructionPackageYear { get; set; } = null!;
    public string ConstructionPackageMonth { get; set; } = null!;
    public short ConstructionPackageRevision { get; set; }
}
