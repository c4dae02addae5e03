/*
 * Holds the site closing correction year, month and revision as one row. The parameterless
 * constructor leaves both strings null and the revision 0. The three-argument constructor copies
 * all three values unchanged, and every property stays writable afterwards.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 現場終い補正年月のデータベースエンティティクラス
	/// </summary>
	public sealed class SiteClosingCorrectionYearsDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SiteClosingCorrectionYearsDBEntity()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="siteClosingCorrectionYear">現場終い補正年</param>
        /// <param name="siteClosingCorrectionMonth">現場終い補正月</param>
        /// <param name="siteClosingCorrectionRevision">現場終い補正改訂数</param>
        public SiteClosingCorrectionYearsDBEntity(string siteClosingCorrectionYear, string siteClosingCorrectionMonth, short siteClosingCorrectionRevision)
        {
            // Year and month are kept as the caller's text, so "5" and "05" are stored as
            // different values; nothing trims or pads them.
            this.SiteClosingCorrectionYear = siteClosingCorrectionYear;
            this.SiteClosingCorrectionMonth = siteClosingCorrectionMonth;
            // The revision is a short and is stored with no sign or range check.
            this.SiteClosingCorrectionRevision = siteClosingCorrectionRevision;
        }

        /// <summary>
        /// 現場終い補正年
        /// </summary>
        public string SiteClosingCorrectionYear { get; set; }

        /// <summary>
        /// 現場終い補正月
        /// </summary>
        public string SiteClosingCorrectionMonth { get; set; }

        /// <summary>
        /// 現場終い補正改訂数
        /// </summary>
        public short SiteClosingCorrectionRevision { get; set; }
    }
}
