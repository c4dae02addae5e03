namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転条件データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationConditionDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 条件コードを取得または設定します。
        /// </summary>
        /// <returns>条件コード</returns>
        public string ConditionCode { get; set; }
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
        /// 条件項目表示コードを取得または設定します。
        /// </summary>
        /// <returns>条件項目表示コード</returns>
        public string ConditionItemDisplayCode { get; set; }
        /// <summary>
        /// 条件項目コードを取得または設定します。
        /// </summary>
        /// <returns>条件項目コード</returns>
        public string ConditionItemCode { get; set; }
        /// <summary>
        /// 条件タイトルを取得または設定します。
        /// </summary>
        /// <returns>条件タイトル</returns>
        public string ConditionTitle { get; set; }
        /// <summary>
        /// 条件タイトル（エイリアス）を取得または設定します。
        /// </summary>
        /// <returns>条件タイトル（エイリアス）</returns>
        public string ConditionTitleAlias { get; set; }
        /// <summary>
        /// 入力様式を取得または設定します。
        /// </summary>
        /// <returns>入力様式</returns>
        public string InputType { get; set; }
        /// <summary>
        /// 条件変換データを取得または設定します。
        /// </summary>
        /// <returns>条件変換データ</returns>
        public string ConditionConvertData { get; set; }
        /// <summary>
        /// 推奨計算式を取得または設定します。
        /// </summary>
        /// <returns>推奨計算式</returns>
        public string RecommendFormula { get; set; }
        /// <summary>
        /// PDF突合不可を取得または設定します。
        /// </summary>
        /// <returns>PDF突合不可</returns>
        public bool CanNotPDFMatching { get; set; }
        /// <summary>
        /// 注釈を取得または設定します。
        /// </summary>
        /// <returns>注釈</returns>
        public string Annotation { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }
    }
}
