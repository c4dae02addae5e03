namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転共通テーブルデータベースエンティティです。
    /// </summary>
    public sealed class MachineOperationCommonTableDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 共通テーブルコードを取得または設定します。
        /// </summary>
        /// <returns>共通テーブルコード</returns>
        public string CommonTableCode { get; set; }
        /// <summary>
        /// 共通テーブル番号を取得または設定します。
        /// </summary>
        /// <returns>共通テーブル番号</returns>
        public string CommonTableNumber { get; set; }
        /// <summary>
        /// 共通テーブルタイトルを取得または設定します。
        /// </summary>
        /// <returns>共通テーブルタイトル</returns>
        public string CommonTableTitle { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }
    }
}
