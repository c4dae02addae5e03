/*
 * Holds one machine rental-loss category: its code, its display name and its position in display
 * order.
 */
namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械損料カテゴリデータベースエンティティです。
    /// </summary>
    public sealed class MachineLossCategoryDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械損料カテゴリコードを取得または設定します。
        /// </summary>
        /// <returns>機械損料カテゴリコード</returns>
        public string MachineLossCategoryCode { get; set; }
        /// <summary>
        /// 機械損料カテゴリ名称を取得または設定します。
        /// </summary>
        /// <returns>機械損料カテゴリ名称</returns>
        public string MachineLossCategoryName { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }

        /// <summary>
        /// 機械損料カテゴリデータベースエンティティを初期化します。
        /// </summary>
        public MachineLossCategoryDBEntity()
        {
        }

        /// <summary>
        /// 【機械損料カテゴリコード】【機械損料カテゴリ名称】【表示順序】から値をセットした機械損料カテゴリデータベースエンティティを初期化します。
        /// </summary>
        /// <param name="machineLossCategoryCode">機械損料カテゴリコード</param>
        /// <param name="machineLossCategoryName">機械損料カテゴリ名称</param>
        /// <param name="displayOrder">表示順序</param>
        public MachineLossCategoryDBEntity(string machineLossCategoryCode, string machineLossCategoryName, long displayOrder)
        {
            // The arguments are copied directly into the three properties with no check. For
            // example, a display order of 3 makes this category sort after one with 2, assuming
            // the list is ordered by DisplayOrder. A record made with the parameterless
            // constructor starts with null strings and order 0.
            this.MachineLossCategoryCode = machineLossCategoryCode;
            this.MachineLossCategoryName = machineLossCategoryName;
            this.DisplayOrder = displayOrder;
        }
    }
}
