namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表条件入力値エンティティ
    /// </summary>
    public class YardstickConditionInputValueEntity: CommonColumnEntity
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
        /// ノード
        /// </summary>
        /// <value>The node.</value>
        public long Node { get; set; }
        /// <summary>
        /// 入力項目デフォルト値式
        /// </summary>
        /// <value>The default input value formula.</value>
        public string DefaultInputValueFormula { get; set; }
        /// <summary>
        /// 入力項目プレースホルダ値式
        /// </summary>
        /// <value>The place holder value formula.</value>
        public string PlaceHolderValueFormula { get; set; }
        /// <summary>
        /// 入力値チェック式
        /// </summary>
        /// <value>The input check formula.</value>
        public string InputCheckFormula { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickConditionInputValueEntity()
        {

        }
    }
}
