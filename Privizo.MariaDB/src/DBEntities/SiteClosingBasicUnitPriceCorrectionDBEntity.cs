using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 現場精算_基礎単価補正テーブルデータエンティティ
    /// </summary>
    public class SiteClosingBasicUnitPriceCorrectionDBEntity : CommonColumnDBEntity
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
        ///対象基礎単価種別
        /// </summary>
        public short TargetBasicUnitPriceType { get; set; }

        /// <summary>
        /// 補正表示表記
        /// </summary>
        public string CorrectionDisplayName { get; set; }

        /// <summary>
        /// 補正アイコン表記
        /// </summary>
        public string CorrectionIconFileName { get; set; }

        /// <summary>
        ///補正対象
        /// </summary>
        public int CorrectionTarget { get; set; }

        /// <summary>
        ///単価端数処理式
        /// </summary>
        public string UnitPriceRoundFormula { get; set; }

        #endregion プロパティ
    }
}
