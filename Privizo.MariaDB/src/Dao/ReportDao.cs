/*
 * Reads, adds, upserts and removes rows of M_Reports through Dapper on the connection held by
 * BaseDao. Rows are keyed by report year, month and revision, report category and report code.
 * Select and Delete work on a whole category within a revision. Both insert methods compute
 * DisplayOrder in SQL so that a new report goes after the others in its category.
 * InsertOnDuplicateKeyUpdate leaves an existing report's DisplayOrder as it is and updates only
 * its name, Enabled flag and update fields.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// レポートマスタにアクセスするDaoクラス
    /// </summary>
    public sealed class ReportDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">データベース接続</param>
        public ReportDao(MySqlConnection connection) : base(connection) { }


        /// <summary>
        /// 条件に当てはまるレポートマスタ情報を取得します
        /// </summary>
        /// <param name="reportYear">条件とするレポート年</param>
        /// <param name="reportMonth">条件とするレポート月</param>
        /// <param name="reportRevision">条件とするレポート改訂番号</param>
        /// <param name="reportCategoryCode">条件とするレポート区分コード</param>
        /// <returns>取得したデータ</returns>
        public List<ReportDBEntity> Select(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode)
        {
            var sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" MRPT.ReportYear AS ReportYear,");
            sb.Append(" MRPT.ReportMonth AS ReportMonth,");
            sb.Append(" MRPT.ReportRevision AS ReportRevision,");
            sb.Append(" MRPT.ReportCategoryCode AS ReportCategoryCode,");
            sb.Append(" MRPT.ReportCode AS ReportCode,");
            sb.Append(" MRPT.ReportName AS ReportName,");
            sb.Append(" MRPT.DisplayOrder AS DisplayOrder,");
            sb.Append(" MRPT.Enabled AS Enabled,");
            sb.Append(" MRPT.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRPT.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_Reports MRPT");
            // Only enabled reports of the category are returned, and there is no ORDER BY, so
            // callers that need DisplayOrder order must sort the list themselves.
            sb.Append(" WHERE MRPT.Enabled = True");
            sb.Append(" AND MRPT.ReportCategoryCode = @ReportCategoryCode");
            sb.Append(" AND MRPT.ReportRevision = @ReportRevision");
            sb.Append(" AND MRPT.ReportMonth = @ReportMonth");
            sb.Append(" AND MRPT.ReportYear = @ReportYear");

            var param = new
            {
                ReportYear = reportYear,
                ReportMonth = reportMonth,
                ReportRevision = reportRevision,
                ReportCategoryCode = reportCategoryCode,
            };

            // The list is empty when the category has no enabled report in the revision.
            return Connection.Query<ReportDBEntity>(sb.ToString(), param).ToList();
        }


        /// <summary>
        /// レポートマスタにデータを挿入します
        /// </summary>
        /// <param name="entity">挿入するデータ</param>
        /// <returns>挿入されたデータ数</returns>
        public int Insert(ReportDBEntity entity)
        {
            var sb = new StringBuilder();

            sb.Append("INSERT INTO M_Reports");
            // The VALUES list is positional, so each value, including the subquery in the
            // DisplayOrder position, must follow the table's column order.
            sb.Append(" VALUES(");
            sb.Append(" @ReportYear,");
            sb.Append(" @ReportMonth,");
            sb.Append(" @ReportRevision,");
            sb.Append(" @ReportCategoryCode,");
            sb.Append(" @ReportCode,");
            sb.Append(" @ReportName,");
            sb.Append(" (SELECT");
            // DisplayOrder is one above the largest in the same category of the same revision:
            // existing 1 and 3 give 4. An empty category gets 1 through COALESCE. Disabled rows
            // count too.
            sb.Append(" COALESCE(MAX(MRPT.DisplayOrder) + 1, 1) AS DisplayOrder");
            sb.Append(" FROM M_Reports MRPT");
            sb.Append(" WHERE MRPT.ReportCategoryCode = @ReportCategoryCode");
            sb.Append(" AND MRPT.ReportRevision = @ReportRevision");
            sb.Append(" AND MRPT.ReportMonth = @ReportMonth");
            sb.Append(" AND MRPT.ReportYear = @ReportYear),");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // DisplayOrder is not passed, so the entity's value is never stored.
            var param = new
            {
                ReportYear = entity.ReportYear,
                ReportMonth = entity.ReportMonth,
                ReportRevision = entity.ReportRevision,
                ReportCategoryCode = entity.ReportCategoryCode,
                ReportCode = entity.ReportCode,
                ReportName = entity.ReportName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            return Connection.Execute(sb.ToString(), param);
        }


        /// <summary>
        /// レポートマスタにデータを挿入します（主キーが重複する場合は更新する）
        /// </summary>
        /// <param name="entity">挿入するデータ</param>
        /// <returns>挿入されたデータ数</returns>
        public int InsertOnDuplicateKeyUpdate(ReportDBEntity entity)
        {
            var sb = new StringBuilder();

            sb.Append("INSERT INTO M_Reports");
            sb.Append(" VALUES(");
            sb.Append(" @ReportYear,");
            sb.Append(" @ReportMonth,");
            sb.Append(" @ReportRevision,");
            sb.Append(" @ReportCategoryCode,");
            sb.Append(" @ReportCode,");
            sb.Append(" @ReportName,");
            // The next DisplayOrder is still computed here, but it is used only when a new row is
            // inserted.
            sb.Append(" ( SELECT");
            sb.Append(" COALESCE( MAX( MRPT.DisplayOrder ) + 1, 1 ) AS DisplayOrder");
            sb.Append(" FROM M_Reports MRPT");
            sb.Append(" WHERE MRPT.ReportCategoryCode = @ReportCategoryCode");
            sb.Append(" AND MRPT.ReportRevision = @ReportRevision");
            sb.Append(" AND MRPT.ReportMonth = @ReportMonth");
            sb.Append(" AND MRPT.ReportYear = @ReportYear ),");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp )");
            // DisplayOrder is missing from this update list, so re-saving an existing report keeps
            // its position. The key columns also keep their stored values.
            sb.Append(" ON DUPLICATE KEY UPDATE");
            sb.Append(" ReportName = @ReportName,");
            sb.Append(" Enabled = @Enabled,");
            sb.Append(" UpdateUserCode = @UpdateUserCode,");
            sb.Append(" UpdateTimestamp = @UpdateTimestamp");

            var param = new
            {
                ReportYear = entity.ReportYear,
                ReportMonth = entity.ReportMonth,
                ReportRevision = entity.ReportRevision,
                ReportCategoryCode = entity.ReportCategoryCode,
                ReportCode = entity.ReportCode,
                ReportName = entity.ReportName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            // In MariaDB's count, an insert reports 1 and an update of an existing row reports 2,
            // so callers cannot read this as a plain row count.
            return Connection.Execute(sb.ToString(), param);
        }


        /// <summary>
        /// レポートマスタのデータを削除します
        /// </summary>
        /// <param name="reportYear">条件とするレポート年</param>
        /// <param name="reportMonth">条件とするレポート月</param>
        /// <param name="reportRevision">条件とするレポート改訂番号</param>
        /// <param name="reportCategoryCode">条件とするレポート区分コード</param>
        /// <returns>削除されたデータ数</returns>
        public int Delete(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode)
        {
            var sb = new StringBuilder();

            sb.Append("DELETE FROM M_Reports");
            // The condition has no ReportCode, so every report in the category for that year,
            // month and revision is deleted, enabled or not, and the number removed is returned.
            sb.Append(" WHERE ReportCategoryCode = @ReportCategoryCode");
            sb.Append(" AND ReportRevision = @ReportRevision");
            sb.Append(" AND ReportMonth = @ReportMonth");
            sb.Append(" AND ReportYear = @ReportYear");

            var param = new
            {
                ReportYear = reportYear,
                ReportMonth = reportMonth,
                ReportRevision = reportRevision,
                ReportCategoryCode = reportCategoryCode,
            };

            return Connection.Execute(sb.ToString(), param);
        }
    }
}
