/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.BasicUnitPriceHierarchyDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

public class BasicUnitPriceHierarchyEntity : CommonColumnEntity
{
    public string BasicUnitPriceYear { get; set; } = null!;
    public string BasicUnitPriceMonth { get; set; } = null!;
    public short BasicUnitPriceRevision { get; set; }
    public string BasicUnitPriceCategoryCode { get; set; } = null!;
    public long Node { get; set; }
    public long ParentNode { get; set; }
    public short ElementType { get; set; }
    public string CategoryCode { get; set; } = null!;
    public string CategoryName { get; set; } = null!;
    public string BasicUnitPriceCode { get; set; } = null!;
    public long DisplayOrder { get; set; }
}
