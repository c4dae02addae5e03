/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.BasicUnitPriceAggregateDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

public class BasicUnitPriceAggregateEntity : CommonColumnEntity
{
    public string BasicUnitPriceAggregateCategoryCode { get; set; } = null!;
    public string BasicUnitPriceAggregateCategoryName { get; set; } = null!;
    public short BasicUnitPriceType { get; set; }
    public long DisplayOrder { get; set; }
}
