namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表補正条件エンティティ
    /// </summary>
    public class YardstickCorrectionConditionEntity: CommonColumnEntity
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
        /// 補正条件連番
        /// </summary>
        /// <value>The correction condition sequence.</value>
        public short CorrectionConditionSequence { get; set; }

        /// <summary>
        /// 補正対象構成連番
        /// </summary>
        /// <value>The correction target constitution sequence.</value>
        public short CorrectionTargetConstitutionSequence { get; set; }
        /// <summary>
        /// 補正対象基本単価データ番号式
        /// </summary>
        /// <value>The correction target basic unit price code formula.</value>
        public string CorrectionTargetBasicUnitPriceCodeFormula { get; set; }
        /// <summary>
        /// 補正データ番号式
        /// </summary>
        /// <value>The correction code formula.</value>
        public string CorrectionCodeFormula { get; set; }
        /// <summary>
        /// 補正値式
        /// </summary>
        /// <value>The correction value formula.</value>
        public string CorrectionValueFormula { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickCorrectionConditionEntity()
        {

        }
    }
}
