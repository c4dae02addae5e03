/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.MarketUnitPriceSiteClosingCorrectionDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

/// <summary>
/// 現場精算設定_歩掛補正テーブルデータエンティティ
/// </summary>
public class MarketUnitPriceSiteClosingCorrectionEntity : CommonColumnEntity
{
    /// <summary>基礎単価年</summary>
    public string BasicUnitPriceYear { get; set; } = null!;
    /// <summary>基礎単価月</summary>
    public string BasicUnitPriceMonth { get; set; } = null!;
    /// <summary>基礎単価版</summary>
    public short BasicUnitPriceRevision { get; set; }
    /// <summary>基礎単価カテゴリコード</summary>
    public string BasicUnitPriceCategoryCode { get; set; } = null!;
    /// <summary>基礎単価コード</summary>
    public string BasicUnitPriceCode { get; set; } = null!;
    /// <summary>基礎単価枝番</summary>
    public short BasicUnitPriceSequence { get; set; }
    /// <summary>歩掛補正コード</summary>
    public string CoefficientCode { get; set; } = null!;
}
