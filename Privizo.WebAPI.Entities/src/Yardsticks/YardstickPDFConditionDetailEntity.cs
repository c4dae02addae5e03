namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表PDF条件詳細エンティティ
    /// </summary>
    public class YardstickPDFConditionDetailEntity : CommonColumnEntity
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
        /// 条件連番
        /// </summary>
        /// <value>The condition sequence.</value>
        public short ConditionSequence { get; set; }
        // PDF条件マスタ
        /// <summary>
        /// 条件コード
        /// </summary>
        /// <value>The condition code.</value>
        public string ConditionCode { get; set; }
        /// <summary>
        /// 条件項目コード
        /// </summary>
        /// <value>The condition item code.</value>
        public string ConditionItemCode { get; set; }
        // PDF条件文詳細マスタ
        /// <summary>
        /// 条件項目タイトル正規表現
        /// </summary>
        /// <value>The condition title regex.</value>
        public string ConditionTitleRegex { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickPDFConditionDetailEntity()
        {

        }
    }
}
