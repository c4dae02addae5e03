namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 経費項目条件データベースエンティティです（付加情報付き）。
    /// </summary>
    public sealed class ExpenseKindConditionExtensionDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 経費項目コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目コード</returns>
        public string ExpenseKindCode { get; set; }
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
        /// 条件タイトル（正規表現）を取得または設定します。
        /// </summary>
        /// <returns>条件タイトル（正規表現）</returns>
        public string ConditionTitleRegex { get; set; }
        /// <summary>
        /// 入力様式を取得または設定します。
        /// </summary>
        /// <returns>入力様式</returns>
        public string InputType { get; set; }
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
        /// <summary>
        /// 選択値を取得または設定します。
        /// </summary>
        /// <returns>選択値</returns>
        public string SelectionValue { get; set; }
        /// <summary>
        /// 既定入力値計算式を取得または設定します。
        /// </summary>
        /// <returns>既定入力値計算式</returns>
        public string DefaultInputValueFormula { get; set; }
        /// <summary>
        /// プレースホルダ値計算式を取得または設定します。
        /// </summary>
        /// <returns>プレースホルダ値計算式</returns>
        public string PlaceHolderValueFormula { get; set; }
        /// <summary>
        /// 入力チェック計算式を取得または設定します。
        /// </summary>
        /// <returns>入力チェック計算式</returns>
        public string InputCheckFormula { get; set; }
    }
}
