namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表共通表備考エンティティ
    /// </summary>
    public class YardstickCommonTableRemarksEntity: CommonColumnEntity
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
        /// 共通表コード
        /// </summary>
        /// <value>The common table code.</value>
        public string CommonTableCode { get; set; }
        /// <summary>
        /// 共通表備考連番
        /// </summary>
        /// <value>The common table remarks sequence.</value>
        public short CommonTableRemarksSequence { get; set; }
        /// <summary>
        /// 備考
        /// </summary>
        /// <value>The remarks.</value>
        public string Remarks { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickCommonTableRemarksEntity()
        {

        }
    }
}
