namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 積算基準単価表単価表エンティティ
    /// </summary>
    public class YardstickUnitPriceTableEntity : CommonColumnEntity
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
        /// 出力用名称
        /// </summary>
        /// <value>The name of the unit price table.</value>
        public string UnitPriceTableName { get; set; }
        /// <summary>
        /// 数量調書チェック式
        /// </summary>
        /// <value>The quantity survey formula.</value>
        public string QuantitySurveyFormula { get; set; }
        /// <summary>
        /// 単位
        /// </summary>
        /// <value>The unit.</value>
        public string Unit { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickUnitPriceTableEntity()
        {

        }
    }
}
