namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転支給品選択データベースエンティティです。
    /// </summary>
    public class MachineOperationSuppliedGoodsSelectionDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 構成順序を取得または設定します。
        /// </summary>
        /// <returns>構成順序</returns>
        public short ConstitutionSequence { get; set; }
        /// <summary>
        /// 経費項目集計コードを取得または設定します。
        /// </summary>
        /// <returns>経費項目集計コード</returns>
        public string ExpenseKindAggregateCode { get; set; }
        /// <summary>
        /// 選択計算式を取得または設定します。
        /// </summary>
        /// <returns>選択計算式</returns>
        public string SelectionFormula { get; set; }
    }
}
