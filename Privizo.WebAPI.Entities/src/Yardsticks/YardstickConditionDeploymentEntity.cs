namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表条件配置エンティティ
    /// </summary>
    public class YardstickConditionDeploymentEntity: CommonColumnEntity
    {
        /// <summary>
        /// 積算土台_積算年
        /// </summary>
        /// <value>The yardstick year.</value>
        public string YardstickYear { get; set; }
        /// <summary>
        /// 積算土台_積算月
        /// </summary>
        /// <value>The yardstick month.</value>
        public string YardstickMonth { get; set; }
        /// <summary>
        /// 積算土台_積算改定
        /// </summary>
        /// <value>The yardstick revision.</value>
        public short YardstickRevision { get; set; }
        /// <summary>
        /// 積算土台_発注者区分
        /// </summary>
        /// <value>The yardstick orderer category code.</value>
        public string YardstickOrdererCategoryCode { get; set; }
        /// <summary>
        /// 積算土台_基準類区分
        /// </summary>
        /// <value>The yardstick standard category code.</value>
        public string YardstickStandardCategoryCode { get; set; }
        /// <summary>
        /// 積算基準単価表コード
        /// </summary>
        /// <value>The yardstick code.</value>
        public string YardstickCode { get; set; }
        /// <summary>
        /// 対象単価表コード
        /// </summary>
        /// <value>The target price table code.</value>
        public string TargetPriceTableCode { get; set; }
        /// <summary>
        /// 対象単価表区分
        /// </summary>
        /// <value>The type of the target price table.</value>
        public string TargetPriceTableType { get; set; }
        /// <summary>
        /// 対象条件コード
        /// </summary>
        /// <value>The target condition code.</value>
        public string TargetConditionCode { get; set; }
        /// <summary>
        /// 対象条件項目コード
        /// </summary>
        /// <value>The target condition item code.</value>
        public string TargetConditionItemCode { get; set; }
        /// <summary>
        /// テキスト入力値
        /// </summary>
        /// <value>The text input value.</value>
        public string TextInputValue { get; set; }
        /// <summary>
        /// 基本単価データ番号
        /// </summary>
        /// <value>The basic unit price code.</value>
        public string BasicUnitPriceCode { get; set; }
        // 基本単価データの単価マスタ.名称
        /// <summary>
        /// 名称
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
        // 基本単価データの単価マスタ.規格名称
        /// <summary>
        /// 規格名称
        /// </summary>
        /// <value>The name of the standard.</value>
        public string StandardName { get; set; }
        // 基本単価データの単価マスタ.単位
        /// <summary>
        /// 単位
        /// </summary>
        /// <value>The unit.</value>
        public string Unit { get; set; }
        // 基本単価データの単価マスタ.数量
        /// <summary>
        /// 数量
        /// </summary>
        /// <value>The quantity.</value>
        public decimal Quantity { get; set; }
        // 基本単価データの単価マスタ.単価
        /// <summary>
        /// 単価
        /// </summary>
        /// <value>The unit price.</value>
        public decimal UnitPrice { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickConditionDeploymentEntity()
        {

        }
    }
}
