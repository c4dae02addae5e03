namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転PDF条件詳細データベースエンティティです。
    /// </summary>
    public class MachineOperationPDFConditionDetailDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 条件順序を取得または設定します
        /// </summary>
        /// <returns>条件順序</returns>
        public short ConditionSequence { get; set; }
        /// <summary>
        /// 条件コードを取得または設定します。
        /// </summary>
        /// <returns>条件コード</returns>
        public string ConditionCode { get; set; }
        /// <summary>
        /// 条件項目コードを取得または設定します。
        /// </summary>
        /// <returns>条件項目コード</returns>
        public string ConditionItemCode { get; set; }
        /// <summary>
        /// 条件タイトル（正規表現）を取得または設定します。
        /// </summary>
        /// <returns>条件タイトル（正規表現）</returns>
        public string ConditionTitleRegex { get; set; }
    }
}
