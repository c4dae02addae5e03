using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 独自基礎単価集計カテゴリ対応テーブルデータエンティティ
    /// </summary>
    public sealed class OriginalBasicUnitPriceToAggregateDBEntity : BaseDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 基礎単価集計カテゴリコード
        /// </summary>
        public string BasicUnitPriceAggregateCategoryCode { get; set; }

        /// <summary>
        /// デフォルトで集計対象か
        /// </summary>
        public bool DefaultSetting { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
