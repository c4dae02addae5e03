namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転摘要データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationRemarksDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 機械運転摘要順序を取得または設定します。
        /// </summary>
        /// <returns>機械運転摘要順序</returns>
        public short MachineOperationRemarksSequence { get; set; }
        /// <summary>
        /// 摘要を取得または設定します。
        /// </summary>
        /// <returns>摘要</returns>
        public string Remarks { get; set; }
    }
}
