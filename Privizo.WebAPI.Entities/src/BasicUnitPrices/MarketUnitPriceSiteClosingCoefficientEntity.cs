/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.MarketUnitPriceSiteClosingCoefficientDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

/// <summary>
/// 歩掛係数選択肢テーブルデータエンティティ
/// </summary>
public class MarketUnitPriceSiteClosingCoefficientEntity : CommonColumnEntity
{
    /// <summary>基礎単価年</summary>
    public string BasicUnitPriceYear { get; set; } = null!;
    /// <summary>基礎単価月</summary>
    public string BasicUnitPriceMonth { get; set; } = null!;
    /// <summary>基礎単価版</summary>
    public short BasicUnitPriceRevision { get; set; }
    /// <summary>基礎単価カテゴリコード</summary>
    public string BasicUnitPriceCategoryCode { get; set; } = null!;
    /// <summary>歩掛係数コード</summary>
    public string CoefficientCode { get; set; } = null!;
    /// <summary>施工コード</summary>
    public string AccomplishCode { get; set; } = null!;
    /// <summary>歩掛係数名</summary>
    public string CoefficientName { get; set; } = null!;
    /// <summary>係数区分</summary>
    public string CoefficientSection { get; set; } = null!;
    /// <summary>係数</summary>
    public decimal Coefficient { get; set; }
}
