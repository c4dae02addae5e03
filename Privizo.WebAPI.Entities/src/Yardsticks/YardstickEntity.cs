using System;

namespace Privizo.WebAPI.Entities.Yardsticks
{
    /// <summary>
    /// 標準単価表エンティティ
    /// </summary>
    public class YardstickEntity: CommonColumnEntity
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

        // 標準単価表表示用コード項目
        /// <summary>
        /// 積算基準単価表表示用コード
        /// </summary>
        /// <value>The yardstick display code.</value>
        public string YardstickDisplayCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        /// <value>The name.</value>
        public string YardstickName { get; set; }
        /// <summary>
        /// 名称カナ
        /// </summary>
        /// <value>The name of the yardstick kana.</value>
        public string YardstickNameKana { get; set; }
        /// <summary>
        /// 単価表名称カナ別名
        /// </summary>
        /// <value>The name of the yardstick alias.</value>
        public string YardstickNameAlias { get; set; }
        /// <summary>
        /// 規格名称
        /// </summary>
        /// <value>The name of the yardstick standard.</value>
        public string YardstickStandardName { get; set; }
        /// <summary>
        /// 単価表区分
        /// </summary>
        /// <value>The type of the price table.</value>
        public short PriceTableType { get; set; }

        /// <summary>
        /// 数量算出式
        /// </summary>
        /// <value>The unit formula.</value>
        public string UnitFormula { get; set; }

        // 積算価格四捨五入式
        /// <summary>
        /// 単価四捨五入式
        /// </summary>
        /// <value>The unit price round formula.</value>
        public string UnitPriceRoundFormula { get; set; }
        /// <summary>
        /// 根拠資料
        /// </summary>
        /// <value>The document.</value>
        public string Document { get; set; }
        /// <summary>
        /// 基準年月
        /// </summary>
        /// <value>The update date.</value>
        public DateTime UpdateDate { get; set; }
        /// <summary>
        /// 内訳書記載月
        /// </summary>
        /// <value>The statement year month.</value>
        public DateTime StatementYearMonth { get; set; }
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

        public YardstickEntity()
        {

        }
    }
}
