namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 経費項目条件選択値データベースエンティティです。
    /// </summary>
    public class ExpenseKindConditionSelectionValueDBEntity : BaseDBEntity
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
        /// 選択値を取得または設定します。
        /// </summary>
        /// <returns>選択値</returns>
        public string SelectionValue { get; set; }
    }
}
