/*
 * Reads and writes rows of M_ReportYears, each identified by a year string, a month string and a
 * revision number, through Dapper over the connection given to the base class. Select lists
 * enabled periods newest first. SelectMaxRevision derives the next free revision number for one
 * year and month. Insert adds a row, and Delete removes one exact year, month and revision
 * combination.
 */
using Privizo.MariaDB.DBEntities;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// Daoクラス [帳票年] 作成日[2019/06/18]
    /// </summary>
    public sealed class ReportYearsDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続中のシステム設定</param>
        public ReportYearsDao(MySqlConnection connection)
            : base(connection)
        {
        }

        #region パブリック関数

        /// <summary>
        /// 設定値を取り出す
        /// </summary>
        /// <returns>帳票年EntityList</returns>
        public List<ReportYearsDBEntity> Select()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MRPTY.ReportYear AS ReportYear,");
            sb.Append(" MRPTY.ReportMonth AS ReportMonth,");
            sb.Append(" MRPTY.ReportRevision AS ReportRevision,");
            sb.Append(" MRPTY.Enabled AS Enabled,");
            sb.Append(" MRPTY.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRPTY.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_ReportYears MRPTY");
            sb.Append(" WHERE MRPTY.Enabled = True");
            // Sorts by the concatenated year and month strings in descending order; for example,
            // year '2019' and month '06' compare as '201906'. Within the same period, the highest
            // revision comes first.
            sb.Append(" ORDER BY CONCAT(MRPTY.ReportYear, MRPTY.ReportMonth) DESC, MRPTY.ReportRevision DESC");

            return Connection.Query<ReportYearsDBEntity>(sb.ToString()).ToList();
        }

        /// <summary>
        /// 最大改定番号を取得する
        /// </summary>
        /// <param name="reportYear">帳票年</param>
        /// <param name="reportMonth">帳票月</param>
        /// <returns>最大改定番号</returns>
        public short SelectMaxRevision(string reportYear, string reportMonth)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            // Returns the highest existing revision plus one, not the maximum itself: stored
            // revisions 0 and 1 give 2. With no matching row the aggregate still yields one row
            // whose ReportRevision is NULL, so the IF gives 0 as the first revision. There is no
            // Enabled filter, so disabled rows also count.
            sb.Append(" IF(MRPTY.ReportRevision IS NULL, 0, MAX(MRPTY.ReportRevision) + 1) AS ReportRevision");
            sb.Append(" FROM M_ReportYears MRPTY");
            sb.Append(" WHERE MRPTY.ReportMonth = @ReportMonth");
            sb.Append(" AND MRPTY.ReportYear = @ReportYear");

            var sqlParams = new
            {
                ReportMonth = reportMonth,
                ReportYear = reportYear
            };

            var records = Connection.Query<ReportYearsDBEntity>(sb.ToString(), sqlParams).ToList();
            // An aggregate without GROUP BY returns one row, so this branch returns 0 only if that
            // does not hold.
            if (records.Count != 1)
            {
                return 0;
            }
            return records[0].ReportRevision;
        }

        /// <summary>
        /// 設定値を挿入する
        /// </summary>
        /// <param name="entity">帳票年Entity</param>
        /// <returns>作用行数</returns>
        public int Insert(ReportYearsDBEntity entity)
        {
            // Six placeholders without a column list, so their order must follow the column order
            // of M_ReportYears.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_ReportYears");
            sb.Append(" VALUES(");
            sb.Append(" @ReportYear,");
            sb.Append(" @ReportMonth,");
            sb.Append(" @ReportRevision,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var sqlParams = new
            {
                ReportYear = entity.ReportYear,
                ReportMonth = entity.ReportMonth,
                ReportRevision = entity.ReportRevision,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sb.ToString(), sqlParams);
        }

        /// <summary>
        /// 設定値を削除する
        /// </summary>
        /// <param name="reportYear">帳票年</param>
        /// <param name="reportMonth">帳票月</param>
        /// <param name="reportRevision">帳票改定番号</param>
        /// <returns>作用行</returns>
        public int Delete(string reportYear, string reportMonth, short reportRevision)
        {
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_ReportYears");
            // All three key parts must match. The row is removed regardless of Enabled, and a
            // combination that matches nothing returns 0.
            sb.Append(" WHERE ReportRevision = @ReportRevision");
            sb.Append(" AND ReportMonth = @ReportMonth");
            sb.Append(" AND ReportYear = @ReportYear");

            var sqlParams = new
            {
                ReportYear = reportYear,
                ReportMonth = reportMonth,
                ReportRevision = reportRevision
            };

            return Connection.Execute(sb.ToString(), sqlParams);
        }

        #endregion パブリック関数
    }
}
