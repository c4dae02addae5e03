/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.ConstructionPackageSuppliedGoodsSelectionDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.ConstructionPackages;

public class ConstructionPackageSuppliedGoodsSelectionEntity : CommonColumnEntity
{
    public string ConstructionPackageYear { get; set; } = null!;
    public string ConstructionPackageMonth { get; set; } = null!;
    public short ConstructionPackageRevision { get; set; }
    public string ConstructionPackageOrdererCategoryCode { get; set; } = null!;
    public string ConstructionPackageStandardCategoryCode { get; set; } = null!;
    public string ConstructionPackageCode { get; set; } = null!;
    public long ConstitutionSequence { get; set; }
    public string ConstitutionItemKey { get; set; } = null!;
    public string ExpenseKindAggregateCode { get; set; } = null!;
    public string SelectionFormula { get; set; } = null!;
}
