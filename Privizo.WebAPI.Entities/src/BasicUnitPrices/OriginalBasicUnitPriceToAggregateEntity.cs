/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.OriginalBasicUnitPriceToAggregateDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
namespace Privizo.WebAPI.Entities.BasicUnitPrices;

/// <summary>
/// 独自基礎単価集計カテゴリ対応テーブルデータエンティティ
/// </summary>
public class OriginalBasicUnitPriceToAggregateEntity
{
    /// <summary>基礎単価集計カテゴリコード</summary>
    public string BasicUnitPriceAggregateCategoryCode { get; set; } = null!;
    /// <summary>デフォルトで集計対象か</summary>
    public bool DefaultSetting { get; set; }
    /// <summary>表示順</summary>
    public long DisplayOrder { get; set; }
}
