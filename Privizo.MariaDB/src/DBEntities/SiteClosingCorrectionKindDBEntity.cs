using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 現場精算補正種別テーブルデータエンティティ
    /// </summary>
    public class SiteClosingCorrectionKindDBEntity : CommonColumnDBEntity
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
        /// 補正種別連番
        /// </summary>
        public short CorrectionKindSequence { get; set; }

        /// <summary>
        ///補正名称
        /// </summary>
        public string CorrectionKindName { get; set; }

        #endregion プロパティ
    }
}
