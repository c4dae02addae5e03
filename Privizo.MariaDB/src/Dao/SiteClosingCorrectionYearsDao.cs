/*
 * Keeps the list of site closing correction periods in M_SiteClosingCorrectionYears, each
 * identified by a year, a month and a revision number. Select lists every period newest first, and
 * SelectMaxRevision computes the revision number for a new entry in a given year and month. Insert
 * stores an entry, and Delete removes one exact revision. SelectMaxRevision returns the number
 * that a following Insert for the same year and month can use. SQL is built with a StringBuilder
 * and run through Dapper with named parameters.
 */
using Dapper;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 【現場締補正年度一覧】
    /// </summary>
    public class SiteClosingCorrectionYearsDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public SiteClosingCorrectionYearsDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 検索
        /// </summary>
        /// <returns>データベース結果セット</returns>
        public IEnumerable<SiteClosingCorrectionYearsDBEntity> Select()
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" SiteClosingCorrectionYear,");
            builder.Append(" SiteClosingCorrectionMonth,");
            builder.Append(" SiteClosingCorrectionRevision,");
            builder.Append(" Enabled,");
            builder.Append(" UpdateUserCode,");
            builder.Append(" UpdateTimestamp");
            builder.Append(" FROM M_SiteClosingCorrectionYears ");
            // Sorts by year and month joined into one string, descending, then by revision,
            // descending; for example, year 2024 and month 04 form 202404, which comes before
            // 202403, and within 202404 revision 2 precedes revision 1.
            builder.Append(" ORDER BY CONCAT(SiteClosingCorrectionYear, SiteClosingCorrectionMonth) DESC, SiteClosingCorrectionRevision DESC");

            // No parameters are needed, so null is passed; the result is every row of the table,
            // buffered and copied into an array.
            return Connection.Query<SiteClosingCorrectionYearsDBEntity>(builder.ToString(), null, buffered: true).ToArray(); // SQLを実行しバインドしたいオブジェクト名を設定
        }

        /// <summary>
        /// 次の連番を検索
        /// </summary>
        /// <param name="siteClosingCorrectionYear">現場締補正年度</param>
        /// <param name="siteClosingCorrectionMonth">現場締補正月</param>
        /// <returns>データベース結果セット</returns>
        public short SelectMaxRevision(
            string siteClosingCorrectionYear,
            string siteClosingCorrectionMonth)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            // An aggregate without GROUP BY yields one row: when no row matches, the revision
            // column is NULL and the IF gives 0, otherwise it gives the highest revision plus one,
            // so stored revisions 0, 1 and 2 give 3. The alias lets Dapper place the number in the
            // entity's SiteClosingCorrectionRevision property.
            builder.Append(" IF(SiteClosingCorrectionRevision IS NULL, 0, Max(SiteClosingCorrectionRevision) + 1) AS SiteClosingCorrectionRevision");
            builder.Append(" FROM M_SiteClosingCorrectionYears ");
            builder.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            builder.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");

            // buffered: true means the rows are already in memory, so Count() and First() below
            // read that list instead of running the query again.
            var list = Connection.Query<SiteClosingCorrectionYearsDBEntity>(builder.ToString(), new
            {
                // ここから条件値
                SiteClosingCorrectionYear = siteClosingCorrectionYear,
                SiteClosingCorrectionMonth = siteClosingCorrectionMonth
            }, buffered: true); // SQLを実行しバインドしたいオブジェクト名を設定

            // The aggregate query is expected to return exactly one row; any other count falls
            // back to 0, the same answer as a year and month with no revisions.
            if (list.Count() != 1)
            {
                return 0;
            }

            // The value comes back as a short, the same type that Insert and Delete use for the
            // revision.
            return list.First().SiteClosingCorrectionRevision;
        }

        /// <summary>
        /// 新規登録
        /// </summary>
        /// <param name="entity">登録対象データ</param>
        /// <returns>影響を受けた行の数</returns>
        public int Insert(SiteClosingCorrectionYearsDBEntity entity)
        {
            // Columns and placeholders are listed in the same order; Enabled, UpdateUserCode and
            // UpdateTimestamp are taken from the entity as given, so the caller fills them before
            // calling.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingCorrectionYears( ");
            builder.Append(" SiteClosingCorrectionYear,");
            builder.Append(" SiteClosingCorrectionMonth,");
            builder.Append(" SiteClosingCorrectionRevision,");
            builder.Append(" Enabled,");
            builder.Append(" UpdateUserCode,");
            builder.Append(" UpdateTimestamp) ");
            builder.Append(" VALUES ( ");
            builder.Append(" @SiteClosingCorrectionYear,");
            builder.Append(" @SiteClosingCorrectionMonth,");
            builder.Append(" @SiteClosingCorrectionRevision,");
            builder.Append(" @Enabled,");
            builder.Append(" @UpdateUserCode,");
            builder.Append(" @UpdateTimestamp)");

            return Connection.Execute(builder.ToString(), new
            {
                // ここから更新値
                 entity.SiteClosingCorrectionYear,
                 entity.SiteClosingCorrectionMonth,
                 entity.SiteClosingCorrectionRevision,
                 entity.Enabled,
                 entity.UpdateUserCode,
                 entity.UpdateTimestamp
            });
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="siteClosingCorrectionYear">現場締補正年度</param>
        /// <param name="siteClosingCorrectionMonth">現場締補正月</param>
        /// <param name="siteClosingCorrectionRevision">現場締補正連番</param>
        /// <returns>影響を受けた行の数</returns>
        public int Delete(
            string siteClosingCorrectionYear,
            string siteClosingCorrectionMonth,
            short siteClosingCorrectionRevision)
        {
            // All three keys must match, so only one revision of a period is removed; other
            // revisions of the same year and month remain and are still listed by Select.
            var builder = new StringBuilder();
            builder.Append("DELETE FROM M_SiteClosingCorrectionYears");
            builder.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            builder.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            builder.Append(" AND SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");

            // Returns the number of rows removed, or 0 when that revision does not exist.
            return Connection.Execute(builder.ToString(), new
            {
                // ここから更新値
                SiteClosingCorrectionYear = siteClosingCorrectionYear,
                SiteClosingCorrectionMonth = siteClosingCorrectionMonth,
                SiteClosingCorrectionRevision = siteClosingCorrectionRevision
            });
        }
    }
}
