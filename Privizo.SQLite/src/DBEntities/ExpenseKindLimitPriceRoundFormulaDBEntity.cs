namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 経費項目上限価格ラウンド計算式データベースエンティティです。
    /// </summary>
    public class ExpenseKindLimitPriceRoundFormulaDBEntity
    {
        /// <summary>
        /// 経費項目コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目コード</returns>
        public string ExpenseKindCode { get; set; }
        /// <summary>
        /// ラウンド計算式を取得または設定します。
        /// </summary>
        /// <returns>ラウンド計算式</returns>
        public string RoundFormula { get; set; }
    }
}
