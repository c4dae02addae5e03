/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.StandardUnitPriceDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

/// <summary>
/// 標準単価テーブルデータエンティティ
/// </summary>
public class StandardUnitPriceEntity : CommonColumnEntity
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
    /// <summary>標準単価枝番</summary>
    public short StandardUnitPriceSequence { get; set; }
    /// <summary>夜間作業割増</summary>
    public short NightCorrectionState { get; set; }
    /// <summary>豪雪地帯作業割増</summary>
    public short SnowCorrectionState { get; set; }
    /// <summary>都市部制約（時間制約等）</summary>
    public short TimeConstraintCorrectionState { get; set; }
    /// <summary>施工コード</summary>
    public string AccomplishCode { get; set; } = null!;
    /// <summary>単価</summary>
    public decimal UnitPrice { get; set; }
    /// <summary>ドキュメント</summary>
    public string Document { get; set; } = null!;
}
