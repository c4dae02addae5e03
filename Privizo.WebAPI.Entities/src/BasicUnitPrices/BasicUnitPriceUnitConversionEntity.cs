/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.BasicUnitPriceUnitConversionDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

public class BasicUnitPriceUnitConversionEntity : CommonColumnEntity
{
    public string BasicUnitPriceYear { get; set; } = null!;
    public string BasicUnitPriceMonth { get; set; } = null!;
    public short BasicUnitPriceRevision { get; set; }
    public string BasicUnitPriceCategoryCode { get; set; } = null!;
    public string BasicUnitPriceCode { get; set; } = null!;
    public short BasicUnitPriceUnitSequence { get; set; }
    public string Unit { get; set; } = null!;
    public decimal Factor { get; set; }
    public string RoundFormula { get; set; } = null!;
}
