namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表支給品選別エンティティ
    /// </summary>
    public class YardstickSuppliedGoodsSelectionEntity : CommonColumnEntity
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
        /// 支給品選別単価表構成連番
        /// </summary>
        /// <value>The constitution sequence.</value>
        public short ConstitutionSequence { get; set; }
        /// <summary>
        /// 経費項目集計コード
        /// </summary>
        /// <value>The expense kind aggregate code.</value>
        public string ExpenseKindAggregateCode { get; set; }
        /// <summary>
        /// 選別式
        /// </summary>
        /// <value>The selection formula.</value>
        public string SelectionFormula { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickSuppliedGoodsSelectionEntity()
        {

        }
    }
}
