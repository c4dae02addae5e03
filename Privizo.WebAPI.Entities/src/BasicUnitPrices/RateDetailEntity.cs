/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.RateDetailDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

/// <summary>
/// 率詳細テーブルデータエンティティ
/// </summary>
public class RateDetailEntity : CommonColumnEntity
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
    /// <summary>率連番</summary>
    public short RateSequence { get; set; }
    /// <summary>項目名</summary>
    public string DisplayName { get; set; } = null!;
    /// <summary>最小値</summary>
    public string MinimumValue { get; set; } = null!;
    /// <summary>最大値</summary>
    public string MaximumValue { get; set; } = null!;
    /// <summary>率表示名</summary>
    public string RateDisplayName { get; set; } = null!;
    /// <summary>計算式</summary>
    public string RateFormula { get; set; } = null!;
}
