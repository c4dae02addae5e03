using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 現場精算補正テーブルデータエンティティ
    /// </summary>
    public class SiteClosingCorrectionDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 現場精算補正年
        /// </summary>
        public string SiteClosingCorrectionYear { get; set; }

        /// <summary>
        /// 現場精算補正月
        /// </summary>
        public string SiteClosingCorrectionMonth { get; set; }

        /// <summary>
        /// 現場精算補正版
        /// </summary>
        public short SiteClosingCorrectionRevision { get; set; }

        /// <summary>
        /// 現場精算設定_補正発注者別選択肢カテゴリコード
        /// </summary>
        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        /// <summary>
        /// 現場精算補正区分
        /// </summary>
        public short SiteClosingSection { get; set; }

        /// <summary>
        /// 市中補正表示表記
        /// </summary>
        public string MarketUnitPriceCorrectionDisplayName { get; set; }

        /// <summary>
        /// 市中補正アイコン表記
        /// </summary>
        public string MarketUnitPriceCorrectionIconFileName { get; set; }

        /// <summary>
        ///時掛補正表示表記
        /// </summary>
        public string StandardUnitPriceCorrectionDisplayName { get; set; }

        /// <summary>
        ///時掛補正アイコン表記
        /// </summary>
        public string StandardUnitPriceCorrectionIconFileName { get; set; }

        #endregion プロパティ
    }
}
