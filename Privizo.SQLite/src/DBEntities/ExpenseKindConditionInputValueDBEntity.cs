namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 経費項目条件入力値データベースエンティティです。
    /// </summary>
    public class ExpenseKindConditionInputValueDBEntity : BaseDBEntity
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
