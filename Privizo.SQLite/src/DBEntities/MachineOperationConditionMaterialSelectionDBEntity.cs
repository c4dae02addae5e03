namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転条件材料選択データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationConditionMaterialSelectionDBEntity : BaseDBEntity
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
        /// 基礎単価コードを取得または設定します。
        /// </summary>
        /// <returns>基礎単価コード</returns>
        public string BasicUnitPriceCode { get; set; }
        /// <summary>
        /// 推奨計算式を取得または設定します。
        /// </summary>
        /// <returns>推奨計算式</returns>
        public string RecommendFormula { get; set; }
        /// <summary>
        /// 摘要を取得または設定します。
        /// </summary>
        /// <returns>摘要</returns>
        public string Remarks { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }
    }
}
