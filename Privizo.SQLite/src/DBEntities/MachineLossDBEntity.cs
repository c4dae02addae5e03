namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械損料データベースエンティティです。
    /// </summary>
    public sealed class MachineLossDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械損料コードを取得または設定します。
        /// </summary>
        /// <returns>機械損料コード</returns>
        public string MachineLossCode { get; set; }
        /// <summary>
        /// 機械損料名称を取得または設定します。
        /// </summary>
        /// <returns>機械損料名称</returns>
        public string MachineLossName { get; set; }
        /// <summary>
        /// 機械損料名称（標準）を取得または設定します。
        /// </summary>
        /// <returns>機械損料名称（標準）</returns>
        public string MachineLossStandardName { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }
    }
}
