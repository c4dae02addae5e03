/*
 * Reads, adds and removes the category rows in M_SiteClosingCorrectionOrdererCategories that
 * belong to one site closing correction year, month and revision. It uses Dapper calls on the
 * connection held by BaseDao. Every method builds its SQL text with a StringBuilder and sends the
 * caller's values as named parameters whose names match the @ placeholders. Select and Delete
 * filter on the same three keys, so Delete removes exactly the rows that Select returns for the
 * same arguments. The class adds no state of its own and opens no transaction.
 */
using Dapper;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 【得意先分類部毎】
    /// </summary>
    public class SiteClosingCorrectionOrdererCategoryDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public SiteClosingCorrectionOrdererCategoryDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="siteClosingCorrectionYear">現場締補正年度</param>
        /// <param name="siteClosingCorrectionMonth">現場締補正月</param>
        /// <param name="siteClosingCorrectionRevision">現場締補正連番</param>
        /// <returns>データベース結果セット</returns>
        public IEnumerable<SiteClosingCorrectionOrdererCategoryDBEntity> Select(
            string siteClosingCorrectionYear,
            string siteClosingCorrectionMonth,
            short siteClosingCorrectionRevision)
        {
            // Each Append starts with a space so that the pieces join into one statement with its
            // words kept apart; dropping that space would fuse a column name with the keyword
            // before it.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" SiteClosingCorrectionYear,");
            builder.Append(" SiteClosingCorrectionMonth,");
            builder.Append(" SiteClosingCorrectionRevision,");
            builder.Append(" SiteClosingCorrectionOrdererCategoryCode,");
            builder.Append(" SiteClosingCorrectionOrdererCategoryName,");
            builder.Append(" EstimateAreaEnabled,");
            builder.Append(" Enabled,");
            builder.Append(" UpdateUserCode,");
            builder.Append(" UpdateTimestamp");
            builder.Append(" FROM M_SiteClosingCorrectionOrdererCategories ");
            // A row is chosen only when all three keys match; a null year or month compares as
            // unknown in SQL, so such a call returns no rows rather than failing.
            builder.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            builder.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            builder.Append(" AND SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");

            // buffered: true makes Dapper read every row before returning, and ToArray copies them
            // into an array, so the caller gets a finished result; no matching rows give an empty
            // array, not null.
            return Connection.Query<SiteClosingCorrectionOrdererCategoryDBEntity>(builder.ToString(), new
            {
                // ここから条件値
                SiteClosingCorrectionYear = siteClosingCorrectionYear,
                SiteClosingCorrectionMonth = siteClosingCorrectionMonth,
                SiteClosingCorrectionRevision = siteClosingCorrectionRevision
            }, buffered: true).ToArray(); // SQLを実行しバインドしたいオブジェクト名を設定
        }

        /// <summary>
        /// 新規登録
        /// </summary>
        /// <param name="entity">登録対象データ</param>
        /// <returns>影響を受けた行の数</returns>
        public int Insert(SiteClosingCorrectionOrdererCategoryDBEntity entity)
        {
            // The column list and the VALUES list are written in the same order, so each
            // placeholder lands in the column at the same position; a new column needs an entry in
            // both lists and a member in the anonymous object below.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingCorrectionOrdererCategories( ");
            builder.Append(" SiteClosingCorrectionYear,");
            builder.Append(" SiteClosingCorrectionMonth,");
            builder.Append(" SiteClosingCorrectionRevision,");
            builder.Append(" SiteClosingCorrectionOrdererCategoryCode,");
            builder.Append(" SiteClosingCorrectionOrdererCategoryName,");
            builder.Append(" EstimateAreaEnabled,");
            builder.Append(" Enabled,");
            builder.Append(" UpdateUserCode,");
            builder.Append(" UpdateTimestamp) ");
            builder.Append(" VALUES ( ");
            builder.Append(" @SiteClosingCorrectionYear,");
            builder.Append(" @SiteClosingCorrectionMonth,");
            builder.Append(" @SiteClosingCorrectionRevision,");
            builder.Append(" @SiteClosingCorrectionOrdererCategoryCode,");
            builder.Append(" @SiteClosingCorrectionOrdererCategoryName,");
            builder.Append(" @EstimateAreaEnabled,");
            builder.Append(" @Enabled,");
            builder.Append(" @UpdateUserCode,");
            builder.Append(" @UpdateTimestamp)");

            // Each entity.X member becomes a parameter named X, matching its @X placeholder;
            // Execute returns the affected row count, which is 1 when the row is added, and a
            // statement the server rejects raises an exception instead of returning 0.
            return Connection.Execute(builder.ToString(), new
            {
                // ここから更新値
                 entity.SiteClosingCorrectionYear,
                 entity.SiteClosingCorrectionMonth,
                 entity.SiteClosingCorrectionRevision,
                 entity.SiteClosingCorrectionOrdererCategoryCode,
                 entity.SiteClosingCorrectionOrdererCategoryName,
                 entity.EstimateAreaEnabled,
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
            // With no category code in the filter, one call clears every category of the given
            // year, month and revision; for example, a revision holding three categories returns
            // 3.
            var builder = new StringBuilder();
            builder.Append("DELETE FROM M_SiteClosingCorrectionOrdererCategories ");
            builder.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            builder.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            builder.Append(" AND SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");

            // The count is 0 when nothing matched, so the return value alone tells a caller
            // whether the revision had any category rows.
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
