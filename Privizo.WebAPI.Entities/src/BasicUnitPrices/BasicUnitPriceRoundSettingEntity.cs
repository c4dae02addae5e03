/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.BasicUnitPriceRoundSettingDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

public class BasicUnitPriceRoundSettingEntity : CommonColumnEntity
{
    public string BasicUnitPriceYear { get; set; } = null!;
    public string BasicUnitPriceMonth { get; set; } = null!;
    public short BasicUnitPriceRevision { get; set; }
    public string BasicUnitPriceCategoryCode { get; set; } = null!;
    public string BasicUnitPriceCode { get; set; } = null!;
    public int IsYenStop { get; set; }
    public int YenStopLength { get; set; }
    public int YenStopMethod { get; set; }
    public int IsSignificantDigits { get; set; }
    public int SignificantDigitsLength { get; set; }
    public int SignificantDigitsMethod { get; set; }
    public int RoundLength { get; set; }
    public int RoundMethod { get; set; }
}
