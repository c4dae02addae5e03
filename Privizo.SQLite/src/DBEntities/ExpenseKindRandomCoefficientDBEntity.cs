namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 経費項目ランダム係数データベースエンティティです。
    /// </summary>
    public sealed class ExpenseKindRandomCoefficientDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 経費項目コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目コード</returns>
        public string ExpenseKindCode { get; set; }
        /// <summary>
        /// 係数順序を取得または設定します。
        /// </summary>
        /// <returns>係数順序</returns>
        public short CoefficientSequence { get; set; }
        /// <summary>
        /// 係数を取得または設定します。
        /// </summary>
        /// <returns>係数</returns>
        public decimal Coefficient { get; set; }
    }
}
