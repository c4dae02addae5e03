/*
 * Reads, adds and removes rows of M_ReportCategories, which are keyed by report year, month and
 * revision, using Dapper on the connection held by BaseDao. Select returns the enabled categories
 * of one revision in DisplayOrder. Insert places a new category after all existing categories of
 * that revision by computing its DisplayOrder in SQL. Delete removes all categories of a revision
 * at once, not one category.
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
    /// レポート区分マスタにアクセスするDaoクラス
    /// </summary>
    public sealed class ReportCategoryDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">データベース接続</param>
        public ReportCategoryDao(MySqlConnection connection) : base(connection) { }


        /// <summary>
        /// 条件に当てはまるレポート区分マスタ情報を取得します
        /// </summary>
        /// <param name="reportYear">条件とするレポート年</param>
        /// <param name="reportMonth">条件とするレポート月</param>
        /// <param name="reportRevision">条件とするレポート改訂番号</param>
        /// <returns>取得したデータ</returns>
        public List<ReportCategoryDBEntity> Select(string reportYear, string reportMonth, short reportRevision)
        {
            var sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" MRPTC.ReportYear AS ReportYear,");
            sb.Append(" MRPTC.ReportMonth AS ReportMonth,");
            sb.Append(" MRPTC.ReportRevision AS ReportRevision,");
            sb.Append(" MRPTC.ReportCategoryCode AS ReportCategoryCode,");
            sb.Append(" MRPTC.ReportCategoryName AS ReportCategoryName,");
            sb.Append(" MRPTC.DisplayOrder AS DisplayOrder,");
            sb.Append(" MRPTC.Enabled AS Enabled,");
            sb.Append(" MRPTC.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MRPTC.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_ReportCategories MRPTC");
            // Only enabled rows are returned, ascending by DisplayOrder, so the list follows the
            // order in which Insert numbered the categories.
            sb.Append(" WHERE MRPTC.Enabled = True");
            sb.Append(" AND MRPTC.ReportRevision = @ReportRevision");
            sb.Append(" AND MRPTC.ReportMonth = @ReportMonth");
            sb.Append(" AND MRPTC.ReportYear = @ReportYear");
            sb.Append(" ORDER BY MRPTC.DisplayOrder");

            var param = new
            {
                ReportYear = reportYear,
                ReportMonth = reportMonth,
                ReportRevision = reportRevision,
            };

            // The list is empty when the revision has no enabled category.
            return Connection.Query<ReportCategoryDBEntity>(sb.ToString(), param).ToList();
        }


        /// <summary>
        /// レポート区分マスタにデータを挿入します
        /// </summary>
        /// <param name="entity">挿入するデータ</param>
        /// <returns>挿入されたデータ数</returns>
        public int Insert(ReportCategoryDBEntity entity)
        {
            var sb = new StringBuilder();

            sb.Append("INSERT INTO M_ReportCategories");
            // Placeholders are positional and must follow the table's column order, with the
            // subquery standing in the DisplayOrder position.
            sb.Append(" VALUES(");
            sb.Append(" @ReportYear,");
            sb.Append(" @ReportMonth,");
            sb.Append(" @ReportRevision,");
            sb.Append(" @ReportCategoryCode,");
            sb.Append(" @ReportCategoryName,");
            sb.Append(" (SELECT");
            // DisplayOrder becomes one above the largest in the revision: existing 1, 2 and 5 give
            // 6. For an empty revision MAX is NULL, and COALESCE yields 1.
            sb.Append(" COALESCE(MAX(MRPTC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sb.Append(" FROM M_ReportCategories MRPTC");
            // The scope is year, month and revision only, so the numbering runs across all
            // categories of the revision. Disabled rows still count.
            sb.Append(" WHERE MRPTC.ReportRevision = @ReportRevision");
            sb.Append(" AND MRPTC.ReportMonth = @ReportMonth");
            sb.Append(" AND MRPTC.ReportYear = @ReportYear),");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // DisplayOrder is not passed, so the entity's value is ignored.
            var param = new
            {
                ReportYear = entity.ReportYear,
                ReportMonth = entity.ReportMonth,
                ReportRevision = entity.ReportRevision,
                ReportCategoryCode = entity.ReportCategoryCode,
                ReportCategoryName = entity.ReportCategoryName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            return Connection.Execute(sb.ToString(), param);
        }


        /// <summary>
        /// レポート区分マスタのデータを削除します
        /// </summary>
        /// <param name="reportYear">条件とするレポート年</param>
        /// <param name="reportMonth">条件とするレポート月</param>
        /// <param name="reportRevision">条件とするレポート改訂番号</param>
        /// <returns>削除されたデータ数</returns>
        public int Delete(string reportYear, string reportMonth, short reportRevision)
        {
            var sb = new StringBuilder();

            sb.Append("DELETE FROM M_ReportCategories");
            // No category code is in the condition, so every category of the revision is removed,
            // enabled or not. The return value is the number of rows deleted, 0 when none match.
            sb.Append(" WHERE ReportRevision = @ReportRevision");
            sb.Append(" AND ReportMonth = @ReportMonth");
            sb.Append(" AND ReportYear = @ReportYear");

            var param = new
            {
                ReportYear = reportYear,
                ReportMonth = reportMonth,
                ReportRevision = reportRevision,
            };

            return Connection.Execute(sb.ToString(), param);
        }
    }
}
