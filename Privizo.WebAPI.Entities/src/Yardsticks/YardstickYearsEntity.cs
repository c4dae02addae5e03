namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 積算年度エンティティ
    /// </summary>
    public class YardstickYearsEntity: CommonColumnEntity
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

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickYearsEntity()
        {

        }
    }
}
