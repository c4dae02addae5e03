namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転条件無効条件データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationConditionDisableConditionDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 無効条件順序を取得または設定します。
        /// </summary>
        /// <returns>無効条件順序</returns>
        public short DisableConditionSequence { get; set; }
        /// <summary>
        /// 無効条件計算式を取得または設定します。
        /// </summary>
        /// <returns>無効条件計算式</returns>
        public string DisableConditionFormula { get; set; }
        /// <summary>
        /// 無効条件コードを取得または設定します。
        /// </summary>
        /// <returns>無効条件コード</returns>
        public string DisableConditionCode { get; set; }
        /// <summary>
        /// 無効条件項目コードを取得または設定します。
        /// </summary>
        /// <returns>無効条件項目コード</returns>
        public string DisableConditionItemCode { get; set; }
    }
}
