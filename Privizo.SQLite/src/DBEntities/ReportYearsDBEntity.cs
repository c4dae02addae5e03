/*
 * Holds the report year, month and revision as one row. The parameterless constructor leaves both
 * strings null and the revision 0. The three-argument constructor copies all three values
 * unchanged.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 様式年月のデータベースエンティティクラス
	/// </summary>
	public sealed class ReportYearsDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReportYearsDBEntity()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="reportYear">様式年</param>
        /// <param name="reportMonth">様式月</param>
        /// <param name="reportRevision">様式改訂数</param>
        public ReportYearsDBEntity(string reportYear, string reportMonth, short reportRevision)
        {
            // Year and month are kept as text, so "5" and "05" are stored as different values;
            // nothing normalizes them.
            this.ReportYear = reportYear;
            this.ReportMonth = reportMonth;
            this.ReportRevision = reportRevision;
        }

        /// <summary>
        /// 様式年
        /// </summary>
        public string ReportYear { get; set; }

        /// <summary>
        /// 様式月
        /// </summary>
        public string ReportMonth { get; set; }

        /// <summary>
        /// 様式改訂数
        /// </summary>
        public short ReportRevision { get; set; }
    }
}
