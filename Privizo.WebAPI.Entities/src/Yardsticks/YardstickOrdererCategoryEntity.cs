namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表発注者区分エンティティ
    /// </summary>
    public class YardstickOrdererCategoryEntity : CommonColumnEntity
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
        // 発注者区分マスタ
        /// <summary>
        /// 積算土台_発注者区分名
        /// </summary>
        /// <value>The name of the yardstick orderer category.</value>
        public string YardstickOrdererCategoryName { get; set; }
        /// <summary>
        /// 表示順
        /// </summary>
        /// <value>The display order.</value>
        public long DisplayOrder { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickOrdererCategoryEntity()
        {

        }
    }
}
