namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械損料階層データベースエンティティです。
    /// </summary>
    public sealed class MachineLossHierarchyDBEntity : BaseDBEntity
    {
        /// <summary>
        /// ノードを取得または設定します。
        /// </summary>
        /// <returns>ノード</returns>
        public long Node { get; set; }
        /// <summary>
        /// 親ノードを取得または設定します。
        /// </summary>
        /// <returns>親ノード</returns>
        public long ParentNode { get; set; }
        /// <summary>
        /// 要素種別を取得または設定します。
        /// </summary>
        /// <returns>要素種別</returns>
        public short ElementType { get; set; }
        /// <summary>
        /// カテゴリコードを取得または設定します。
        /// </summary>
        /// <returns>カテゴリコード</returns>
        public string CategoryCode { get; set; }
        /// <summary>
        /// カテゴリ名称を取得または設定します。
        /// </summary>
        /// <returns>カテゴリ名称</returns>
        public string CategoryName { get; set; }
        /// <summary>
        /// 機械損料コードを取得または設定します。
        /// </summary>
        /// <returns>機械損料コード</returns>
        public string MachineLossCode { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }
    }
}
