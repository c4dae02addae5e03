namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転条件継承条件データベースエンティティです。
    /// </summary>
    public class MachineOperationConditionInheritedConditionDBEntity : BaseDBEntity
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
        /// 条件項目コードを取得または設定します。
        /// </summary>
        /// <returns>条件項目コード</returns>
        public string ConditionItemCode { get; set; }
        /// <summary>
        /// 継承単価表種別を取得または設定します。
        /// </summary>
        /// <returns>継承単価表種別</returns>
        public string InheritedPriceTableType { get; set; }
        /// <summary>
        /// 継承単価表コードを取得または設定します。
        /// </summary>
        /// <returns>継承単価表コード</returns>
        public string InheritedPriceTableCode { get; set; }
        /// <summary>
        /// 継承条件コードを取得または設定します。
        /// </summary>
        /// <returns>継承条件コード</returns>
        public string InheritedConditionCode { get; set; }
        /// <summary>
        /// 継承条件項目コードを取得または設定します。
        /// </summary>
        /// <returns>継承条件項目コード</returns>
        public string InheritedConditionItemCode { get; set; }
    }
}
