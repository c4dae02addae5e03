namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転条件選択値データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationConditionSelectionValueDBEntity : BaseDBEntity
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
        /// 選択値を取得または設定します。
        /// </summary>
        /// <returns>選択値</returns>
        public string SelectionValue { get; set; }
    }
}
