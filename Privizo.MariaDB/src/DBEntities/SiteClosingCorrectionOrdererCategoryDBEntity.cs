using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 現場精算補正発注者別選択肢カテゴリテーブルデータエンティティ
    /// </summary>
    public sealed class SiteClosingCorrectionOrdererCategoryDBEntity : CommonColumnDBEntity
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
        /// 現場精算補正発注者別選択肢カテゴリ名
        /// </summary>
        public string SiteClosingCorrectionOrdererCategoryName { get; set; }

        /// <summary>
        /// 見積エリアオーダーの設定の有効化
        /// </summary>
        public short EstimateAreaEnabled { get; set; }

        #endregion プロパティ
    }
}
