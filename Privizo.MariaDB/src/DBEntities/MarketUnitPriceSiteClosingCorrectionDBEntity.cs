using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 現場精算設定_歩掛補正テーブルデータエンティティ
    /// </summary>
    public class MarketUnitPriceSiteClosingCorrectionDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 基礎単価年
        /// </summary>
        public string BasicUnitPriceYear { get; set; }

        /// <summary>
        /// 基礎単価月
        /// </summary>
        public string BasicUnitPriceMonth { get; set; }

        /// <summary>
        /// 基礎単価版
        /// </summary>
        public short BasicUnitPriceRevision { get; set; }

        /// <summary>
        /// 基礎単価カテゴリコード
        /// </summary>
        public string BasicUnitPriceCategoryCode { get; set; }

        /// <summary>
        /// 基礎単価コード
        /// </summary>
        public string BasicUnitPriceCode { get; set; }

        /// <summary>
        /// 基礎単価枝番
        /// </summary>
        public short BasicUnitPriceSequence { get; set; }

        /// <summary>
        /// 歩掛補正コード
        /// </summary>
        public string CoefficientCode { get; set; }

        #endregion プロパティ
    }
}
