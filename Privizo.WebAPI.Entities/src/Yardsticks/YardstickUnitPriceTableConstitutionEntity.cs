namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 積算基準単価表単価表構成エンティティ
    /// </summary>
    public class YardstickUnitPriceTableConstitutionEntity : CommonColumnEntity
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
        /// 名称
        /// </summary>
        /// <value>The name of the constitution.</value>
        public string ConstitutionName { get; set; }
        /// <summary>
        /// 規格名称
        /// </summary>
        /// <value>The name of the constitution standard.</value>
        public string ConstitutionStandardName { get; set; }
        /// <summary>
        /// 単位
        /// </summary>
        /// <value>The unit.</value>
        public string Unit { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        /// <value>The quantity.</value>
        public string Quantity { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        /// <value>The summary.</value>
        public string Summary { get; set; }
        /// <summary>
        /// 参照元区分
        /// </summary>
        /// <value>The type of the reference.</value>
        public string ReferenceType { get; set; }
        /// <summary>
        /// 参照元データ番号式
        /// </summary>
        /// <value>The reference code formula.</value>
        public string ReferenceCodeFormula { get; set; }
        /// <summary>
        /// 動的名称式
        /// </summary>
        /// <value>The constitution name formula.</value>
        public string ConstitutionNameFormula { get; set; }
        /// <summary>
        /// 動的規格名称式
        /// </summary>
        /// <value>The constitution standard name formula.</value>
        public string ConstitutionStandardNameFormula { get; set; }
        /// <summary>
        /// 動的単位式
        /// </summary>
        /// <value>The unit formula.</value>
        public string UnitFormula { get; set; }
        /// <summary>
        /// 非表示式
        /// </summary>
        /// <value>The hidden formula.</value>
        public string HiddenFormula { get; set; }
        /// <summary>
        /// 表示順
        /// </summary>
        /// <value>The display order.</value>
        public long DisplayOrder { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickUnitPriceTableConstitutionEntity()
        {

        }
    }
}
