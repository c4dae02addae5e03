namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表条件無効条件エンティティ
    /// </summary>
    public class YardstickConditionDisableConditionEntity : CommonColumnEntity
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
        /// 無効条件連番
        /// </summary>
        /// <value>The disable condition sequence.</value>
        public short DisableConditionSequence { get; set; }
        /// <summary>
        /// 無効条件式
        /// </summary>
        /// <value>The disable condition formula.</value>
        public string DisableConditionFormula { get; set; }
        /// <summary>
        /// 無効対象条件コード
        /// </summary>
        /// <value>The disable condition code.</value>
        public string DisableConditionCode { get; set; }
        /// <summary>
        /// 無効対象条件項目コード
        /// </summary>
        /// <value>The disable condition item code.</value>
        public string DisableConditionItemCode { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickConditionDisableConditionEntity()
        {

        }
    }
}
