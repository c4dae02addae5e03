/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.BasicUnitPriceAdditionRateDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

public class BasicUnitPriceAdditionRateEntity : CommonColumnEntity
{
    public string BasicUnitPriceYear { get; set; } = null!;
    public string BasicUnitPriceMonth { get; set; } = null!;
    public short BasicUnitPriceRevision { get; set; }
    public string BasicUnitPriceCategoryCode { get; set; } = null!;
    public string BasicUnitPriceCode { get; set; } = null!;
    public short BasicUnitPriceSequence { get; set; }
    public string AdditionSymbol { get; set; } = null!;
    public string AdditionName { get; set; } = null!;
    public decimal AdditionRate { get; set; }
}
