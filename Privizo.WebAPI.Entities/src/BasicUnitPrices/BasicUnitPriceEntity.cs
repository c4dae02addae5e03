/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.BasicUnitPriceDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

public class BasicUnitPriceEntity : CommonColumnEntity
{
    public string BasicUnitPriceYear { get; set; } = null!;
    public string BasicUnitPriceMonth { get; set; } = null!;
    public short BasicUnitPriceRevision { get; set; }
    public string BasicUnitPriceCategoryCode { get; set; } = null!;
    public string BasicUnitPriceCode { get; set; } = null!;
    public string BasicUnitPriceDisplayCode { get; set; } = null!;
    public string BasicUnitPriceName { get; set; } = null!;
    public string BasicUnitPriceNameKana { get; set; } = null!;
    public string BasicUnitPriceNameAlias { get; set; } = null!;
    public string BasicUnitPriceStandardName { get; set; } = null!;
    public string BasicUnitPriceAggregateCategoryCode { get; set; } = null!;
    public long DisplayOrder { get; set; }
}
