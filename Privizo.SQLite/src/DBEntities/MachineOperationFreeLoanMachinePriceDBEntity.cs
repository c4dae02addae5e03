namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転無償貸与機械価格データベースエンティティです。
    /// </summary>
    public class MachineOperationFreeLoanMachinePriceDBEntity : BaseDBEntity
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
        /// <summary>
        /// 入力様式を取得または設定します。
        /// </summary>
        /// <returns>入力様式</returns>
        public string InputType { get; set; }
        /// <summary>
        /// 計算式を取得または設定します。
        /// </summary>
        /// <returns>計算式</returns>
        public string Formula { get; set; }
        /// <summary>
        /// ラウンド計算式[抽出条件]を取得または設定します。
        /// </summary>
        /// <returns>ラウンド計算式[抽出条件]</returns>
        public string RoundFormula { get; set; }
    }
}
