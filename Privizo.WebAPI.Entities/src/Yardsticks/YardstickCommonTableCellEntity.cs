namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    ///標準単価表共通表セルエンティティ
    /// </summary>
    public class YardstickCommonTableCellEntity: CommonColumnEntity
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
        /// 共通表内部値
        /// </summary>
        /// <value>The common table cell.</value>
        public string CommonTableCell { get; set; }
        /// <summary>
        /// 共通表セル種別 1：文字列 2：数値 3：リンク
        /// </summary>
        /// <value>The type of the common table cell.</value>
        public short CommonTableCellType { get; set; }
        /// <summary>
        /// 共通表セル値
        /// </summary>
        /// <value>The common table cell value.</value>
        public string CommonTableCellValue { get; set; }

        // ------------------------------------
        // コンストラクタ
        // ------------------------------------

        public YardstickCommonTableCellEntity()
        {

        }
    }
}
