namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転条件内訳データベースエンティティです。
    /// </summary>
    public class MachineOperationConditionDeploymentDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転コード</returns>
        public string MachineOperationCode { get; set; }
        /// <summary>
        /// 対象単価表コードを取得または設定します。
        /// </summary>
        /// <returns>対象単価表コード</returns>
        public string TargetPriceTableCode { get; set; }
        /// <summary>
        /// 対象単価表種別を取得または設定します。
        /// 0: 標準単価表　1: 事例単価表
        /// </summary>
        /// <returns>対象単価表種別</returns>
        public string TargetPriceTableType { get; set; }
        /// <summary>
        /// 対象条件コードを取得または設定します。
        /// </summary>
        /// <returns>対象条件コード</returns>
        public string TargetConditionCode { get; set; }
        /// <summary>
        /// 対象条件項目コードを取得または設定します。
        /// </summary>
        /// <returns>対象条件項目コード</returns>
        public string TargetConditionItemCode { get; set; }
        /// <summary>
        /// テキスト入力値を取得または設定します。
        /// </summary>
        /// <returns>テキスト入力値</returns>
        public string TextInputValue { get; set; }
        /// <summary>
        /// 基礎単価コードを取得または設定します。
        /// </summary>
        /// <returns>基礎単価コード</returns>
        public string BasicUnitPriceCode { get; set; }
        /// <summary>
        /// 名称を取得または設定します。
        /// </summary>
        /// <returns>名称</returns>
        public string Name { get; set; }
        /// <summary>
        /// 名称（標準）を取得または設定します。
        /// </summary>
        /// <returns>名称（標準）</returns>
        public string StandardName { get; set; }
        /// <summary>
        /// 単位を取得または設定します。
        /// </summary>
        /// <returns>単位</returns>
        public string Unit { get; set; }
        /// <summary>
        /// 数量を取得または設定します。
        /// </summary>
        /// <returns>数量</returns>
        public decimal Quantity { get; set; }
        /// <summary>
        /// 単価を取得または設定します。
        /// </summary>
        /// <returns>単価</returns>
        public decimal UnitPrice { get; set; }
    }
}
