using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 現場精算補正施工テーブルデータエンティティ
    /// </summary>
    public class SiteClosingCorrectionAccomplishDBEntity : CommonColumnDBEntity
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
        /// 施工コード
        /// </summary>
        public string AccomplishCode { get; set; }

        /// <summary>
        /// 施工順
        /// </summary>
        public short AccomplishOrder { get; set; }

        /// <summary>
        /// ローカル施工名
        /// </summary>
        public string LocalAccomplishName { get; set; }

        /// <summary>
        /// 施工初期値
        /// </summary>
        public short DefaultSetting { get; set; }

        #endregion プロパティ
    }
}
