namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 積算基準単価表単価表構成率エンティティ
    /// </summary>
    public class YardstickUnitPriceTableConstitutionRateEntity: CommonColumnEntity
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
        /// 単価表構成連番
        /// </summary>
        /// <value>The constitution sequence.</value>
        public short ConstitutionSequence { get; set; }
        /// <summary>
        /// 入力種別
        /// </summary>
        /// <value>The type of the input.</value>
        public string InputType { get; set; }
        /// <summary>
        /// 算出式
        /// </summary>
        /// <value>The formula.</value>
        public string Formula { get; set; }
        /// <summary>
        /// 四捨五入式
        /// </summary>
        /// <value>The round formula.</value>
        public string RoundFormula { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickUnitPriceTableConstitutionRateEntity()
        {

        }
    }
}
