/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.BasicUnitPriceCategoryDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

public class BasicUnitPriceCategoryEntity : CommonColumnEntity
{
    public string BasicUnitPriceYear { get; set; } = null!;
    public string BasicUnitPriceMonth { get; set; } = null!;
    public short BasicUnitPriceRevision { get; set; }
    public string BasicUnitPriceCategoryCode { get; set; } = null!;
    public string BasicUnitPriceCategoryName { get; set; } = null!;
    public long DisplayOrder { get; set; }
}
