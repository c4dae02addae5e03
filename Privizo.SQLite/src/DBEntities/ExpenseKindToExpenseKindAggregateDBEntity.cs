namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 経費項目から経費項目集計データベースエンティティです。
    /// </summary>
    public sealed class ExpenseKindToExpenseKindAggregateDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 経費項目コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目コード</returns>
        public string ExpenseKindCode { get; set; }
        /// <summary>
        /// 経費項目集計コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目集計コード</returns>
        public string ExpenseKindAggregateCode { get; set; }
    }
}
