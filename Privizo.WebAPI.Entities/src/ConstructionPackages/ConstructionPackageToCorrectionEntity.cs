/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.ConstructionPackageToCorrectionDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.ConstructionPackages;

public class ConstructionPackageToCorrectionEntity
{
    public string ConstructionPackageYear { get; set; } = null!;
    public string ConstructionPackageMonth { get; set; } = null!;
    public short ConstructionPackageRevision { get; set; }
    public string ConstructionPackageOrdererCategoryCode { get; set; } = null!;
    public string ConstructionPackageStandardCategoryCode { get; set; } = null!;
    public string ConstructionPackageCode { get; set; } = null!;
    public string CorrectionCode { get; set; } = null!;
    public short DefaultSetting { get; set; }
    public string DefaultSettingValue { get; set; } = null!;
}
