namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表条件資材選択エンティティ
    /// </summary>
    public class YardstickConditionMaterialSelectionEntity : CommonColumnEntity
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
        /// 条件コード
        /// </summary>
        /// <value>The condition code.</value>
        public string ConditionCode { get; set; }
        /// <summary>
        /// 条件項目コード
        /// </summary>
        /// <value>The condition item code.</value>
        public string ConditionItemCode { get; set; }
        /// <summary>
        /// 基本単価データ番号 (※総価契約版改)
        /// </summary>
        /// <value>The basic unit price code.</value>
        public string BasicUnitPriceCode { get; set; }
        /// <summary>
        /// 推奨条件式
        /// </summary>
        /// <value>The recommend formula.</value>
        public string RecommendFormula { get; set; }
        /// <summary>
        /// 備考
        /// </summary>
        /// <value>The remarks.</value>
        public string Remarks { get; set; }
        /// <summary>
        /// 表示順
        /// </summary>
        /// <value>The display order.</value>
        public long DisplayOrder { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickConditionMaterialSelectionEntity()
        {

        }
    }
}
