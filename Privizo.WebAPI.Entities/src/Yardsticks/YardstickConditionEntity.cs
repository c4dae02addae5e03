namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表条件エンティティ
    /// </summary>
    public class YardstickConditionEntity: CommonColumnEntity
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
        /// 親ノード
        /// </summary>
        /// <value>The parent node.</value>
        public long ParentNode { get; set; }
        /// <summary>
        /// 条件項目表示用コード
        /// </summary>
        /// <value>The condition item display code.</value>
        public string ConditionItemDisplayCode { get; set; }
        /// <summary>
        /// 条件項目コード
        /// </summary>
        /// <value>The condition item code.</value>
        public string ConditionItemCode { get; set; }
        /// <summary>
        /// 条件項目タイトル
        /// </summary>
        /// <value>The condition title.</value>
        public string ConditionTitle { get; set; }
        /// <summary>
        /// 条件項目タイトル別名
        /// </summary>
        /// <value>The condition title alias.</value>
        public string ConditionTitleAlias { get; set; }
        /// <summary>
        /// 条件項目入力種別
        /// </summary>
        /// <value>The type of the input.</value>
        public string InputType { get; set; }
        /// <summary>
        /// 条件項目表示用変換
        /// </summary>
        /// <value>The condition convert data.</value>
        public string ConditionConvertData { get; set; }
        /// <summary>
        /// 推奨条件式
        /// </summary>
        /// <value>The recommend formula.</value>
        public string RecommendFormula { get; set; }
        /// <summary>
        /// PDF変換時フラグ
        /// </summary>
        /// <value><c>true</c> if this instance can not PDF matching; otherwise, <c>false</c>.</value>
        public bool CanNotPDFMatching { get; set; }
        /// <summary>
        /// 注釈
        /// </summary>
        /// <value>The annotation.</value>
        public string Annotation { get; set; }
        /// <summary>
        /// 表示順
        /// </summary>
        /// <value>The display order.</value>
        public long DisplayOrder { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickConditionEntity()
        {

        }
    }
}
