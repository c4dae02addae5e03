/*
 * Manages the recently used report list in M_RecentUsedReports: it creates the table, counts,
 * inserts, updates, reads by group or in full, deletes a group and compacts the database. A group
 * is one report year, month, revision and category, and DisplayOrder orders the reports within it.
 * Unlike the other DAOs, only the connection-only constructor is offered and no statement passes a
 * transaction, so every call runs on the bare connection. CreateTable must have run before any
 * other member touches the table.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 最近使用した内訳書のデータアクセスクラスです。
    /// </summary>
    public class RecentUsedReportDao : BaseDao
    {
        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        public RecentUsedReportDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 最近使用した内訳書の情報件数を取得します。
        /// </summary>
        /// <returns>レコード件数</returns>
        public int GetRecordCount()
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            // COUNT(*) always returns exactly one row, even for an empty table, so First() below
            // cannot find an empty result.
            query.Append(" COUNT(*)");
            query.Append(" FROM M_RecentUsedReports");

            return Connection.Query<int>(query.ToString(), null).First();
        }

        /// <summary>
        /// 最近使用した内訳書テーブルを作成します。
        /// </summary>
        internal void CreateTable()
        {
            var query = new StringBuilder();
            query.Append("CREATE TABLE M_RecentUsedReports(");
            query.Append(" ReportYear TEXT NOT NULL,");
            query.Append(" ReportMonth TEXT NOT NULL,");
            query.Append(" ReportRevision INTERGER NOT NULL,");
            query.Append(" ReportCategoryCode TEXT NOT NULL,");
            query.Append(" ReportCode TEXT NOT NULL,");
            query.Append(" DisplayOrder INTERGER NOT NULL,");
            // The composite primary key lets one report appear once per group; inserting the same
            // five key values again makes SQLite raise a constraint error.
            query.Append(" PRIMARY KEY (ReportYear, ReportMonth, ReportRevision, ReportCategoryCode, ReportCode));");

            // Fails with an SQLite error if the table already exists, because the statement has no
            // IF NOT EXISTS.
            Connection.Execute(query.ToString(), null);
        }

        /// <summary>
        /// 最近使用した内訳書情報を登録します。
        /// </summary>
        /// <param name="registData">登録する最近使用した内訳書情報</param>
        internal void Regist(IEnumerable<RecentUsedReportDBEntity> registData)
        {
            // Values map by position, so the order here must match the CREATE TABLE column order,
            // with DisplayOrder last.
            var query = "INSERT INTO M_RecentUsedReports VALUES( @ReportYear, @ReportMonth, @ReportRevision, @ReportCategoryCode, @ReportCode, @DisplayOrder); ";

            // One INSERT runs per item; if one fails, for example on a duplicate key, the
            // exception stops the loop and the remaining items are not inserted.
            foreach (var info in registData)
            {
                var param = new
                {
                    ReportYear = info.ReportYear,
                    ReportMonth = info.ReportMonth,
                    ReportRevision = info.ReportRevision,
                    ReportCategoryCode = info.ReportCategoryCode,
                    ReportCode = info.ReportCode,
                    DisplayOrder = info.DisplayOrder
                };

                Connection.Execute(query, param);
            }
        }

        /// <summary>
        /// 最近使用した内訳書情報を更新します。
        /// </summary>
        /// <param name="updateData">更新する最近使用した内訳書情報</param>
        internal void UpdateRecord(IEnumerable<RecentUsedReportDBEntity> updateData)
        {
            var queryBuilder = new StringBuilder();
            queryBuilder.Append("UPDATE M_RecentUsedReports");
            queryBuilder.Append(" SET");
            queryBuilder.Append(" ReportCode = @ReportCode,");
            queryBuilder.Append(" DisplayOrder = @DisplayOrder");
            queryBuilder.Append(" WHERE ReportYear = @ReportYear");
            queryBuilder.Append(" AND ReportMonth = @ReportMonth");
            queryBuilder.Append(" AND ReportRevision = @ReportRevision");
            queryBuilder.Append(" AND ReportCategoryCode = @ReportCategoryCode");
            queryBuilder.Append(" AND ReportCode = @ReportCode");
            // The SQL is built once and reused for every item in the loop.
            var query = queryBuilder.ToString();

            // Each item supplies the new DisplayOrder and the four group values and ReportCode
            // that select the row to change.
            foreach (var info in updateData)
            {
                var param = new
                {
                    ReportYear = info.ReportYear,
                    ReportMonth = info.ReportMonth,
                    ReportRevision = info.ReportRevision,
                    ReportCategoryCode = info.ReportCategoryCode,
                    ReportCode = info.ReportCode,
                    DisplayOrder = info.DisplayOrder
                };

                Connection.Execute(query, param);
            }
        }

        /// <summary>
        /// 最近使用した内訳書情報を取得します。
        /// </summary>
        /// <param name="reportYear">内訳書年</param>
        /// <param name="reportMonth">内訳書月</param>
        /// <param name="reportRevision">内訳書改定数</param>
        /// <param name="reportCategoryCode">内訳書区分コード</param>
        /// <returns>最近使用した内訳書一覧</returns>
        public IEnumerable<RecentUsedReportDBEntity> Select(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MRUPT.ReportYear AS ReportYear,");
            query.Append(" MRUPT.ReportMonth AS ReportMonth,");
            query.Append(" MRUPT.ReportRevision AS ReportRevision,");
            query.Append(" MRUPT.ReportCode AS ReportCode,");
            query.Append(" MRUPT.ReportCategoryCode AS ReportCategoryCode,");
            query.Append(" MRUPT.DisplayOrder AS DisplayOrder");
            query.Append(" FROM M_RecentUsedReports MRUPT");
            // Filtering on all four group columns returns that group's reports only; an unknown
            // group yields an empty sequence.
            query.Append(" WHERE MRUPT.ReportYear = @ReportYear");
            query.Append(" AND MRUPT.ReportMonth = @ReportMonth");
            query.Append(" AND MRUPT.ReportRevision = @ReportRevision");
            query.Append(" AND MRUPT.ReportCategoryCode = @ReportCategoryCode");
            // Ordering by DisplayOrder gives the list in its display sequence.
            query.Append(" ORDER BY MRUPT.DisplayOrder;");

            var param = new
            {
                ReportYear = reportYear,
                ReportMonth = reportMonth,
                ReportRevision = reportRevision,
                ReportCategoryCode = reportCategoryCode
            };

            return Connection.Query<RecentUsedReportDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 最近使用した内訳書情報一覧を取得します。
        /// </summary>
        /// <returns>最近使用した内訳書一覧</returns>
        public IEnumerable<RecentUsedReportDBEntity> SelectAll()
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MRUPT.ReportYear AS ReportYear,");
            query.Append(" MRUPT.ReportMonth AS ReportMonth,");
            query.Append(" MRUPT.ReportRevision AS ReportRevision,");
            query.Append(" MRUPT.ReportCategoryCode AS ReportCategoryCode,");
            query.Append(" MRUPT.ReportCode AS ReportCode,");
            query.Append(" MRUPT.DisplayOrder AS DisplayOrder");
            // No filter or ORDER BY, so every group's rows come back in SQLite's own order.
            query.Append(" FROM M_RecentUsedReports MRUPT");

            return Connection.Query<RecentUsedReportDBEntity>(query.ToString(), null);
        }

        /// <summary>
        /// 最近使用した内訳書を削除します。
        /// </summary>
        /// <param name="reportYear">内訳書年</param>
        /// <param name="reportMonth">内訳書月</param>
        /// <param name="reportRevision">内訳書改定数</param>
        /// <param name="reportCategoryCode">内訳書区分コード</param>
        public void DeleteRecord(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode)
        {
            var query = new StringBuilder();
            query.Append(" DELETE");
            query.Append(" FROM M_RecentUsedReports");
            query.Append(" WHERE ReportYear = @ReportYear");
            query.Append(" AND ReportMonth = @ReportMonth");
            query.Append(" AND ReportRevision = @ReportRevision");
            // Every report in the matching group is deleted at once, since ReportCode is not in
            // the filter; no match deletes nothing without error.
            query.Append(" AND ReportCategoryCode = @ReportCategoryCode");

            var param = new
            {
                ReportYear = reportYear,
                ReportMonth = reportMonth,
                ReportRevision = reportRevision,
                ReportCategoryCode = reportCategoryCode
            };

            // The affected-row count is discarded, so callers cannot tell whether anything was
            // removed.
            Connection.Execute(query.ToString(), param);
        }

        /// <summary>
        /// データベースを最適化します。
        /// </summary>
        public void Vacuum()
        {
            // VALUESは不要なので第二引数はnull
            Connection.Execute("VACUUM", null);
        }
    }
}
