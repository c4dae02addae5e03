/*
 * Manages M_ConstructionPackageOrdererCategories, whose rows are grouped by year, month and
 * revision only, without the orderer and standard codes the other tables also filter by. Select
 * lists only the enabled categories of one group, in DisplayOrder order. Insert appends a category
 * with the next DisplayOrder of that group, and Delete clears the whole group. All three go
 * through Dapper on the base class connection with named parameters.
 */
namespace Privizo.MariaDB.Dao
{
    #region Uses
    using Bases;
    using Dapper;
    using DBEntities;
    using MySql.Data.MySqlClient;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    #endregion

    /// <summary>
    /// 施工パッケージ発注者区分テーブルクラス
    /// </summary>
    public class ConstructionPackageOrdererCategoryDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySQLデータベース接続オブジェクト</param>
        public ConstructionPackageOrdererCategoryDao(MySqlConnection connection) : base(connection)
        { }

        /// <summary>
        /// 対象データ取得
        /// </summary>
        /// <param name="constructionPackageYear">施工パッケージ適用年</param>
        /// <param name="constructionPackageMonth">施工パッケージ適用月</param>
        /// <param name="constructionPackageRevision">施工パッケージ改訂版</param>
        /// <returns>対象データ</returns>
        public List<ConstructionPackageOrdererCategoryDBEntity> Select(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision)
        {
            var sql = new StringBuilder();

            // Each column is aliased to the name of the ConstructionPackageOrdererCategoryDBEntity
            // property Dapper fills from it.
            sql.Append("SELECT");
            sql.Append(" MCPOC.ConstructionPackageYear AS ConstructionPackageYear,");
            sql.Append(" MCPOC.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sql.Append(" MCPOC.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sql.Append(" MCPOC.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sql.Append(" MCPOC.ConstructionPackageOrdererCategoryName AS ConstructionPackageOrdererCategoryName,");
            sql.Append(" MCPOC.DisplayOrder AS DisplayOrder,");
            sql.Append(" MCPOC.Enabled AS Enabled,");
            sql.Append(" MCPOC.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MCPOC.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageOrdererCategories MCPOC");
            // Select skips disabled rows, but the DisplayOrder subquery in Insert and the Delete
            // statement do not. A disabled category therefore still holds its DisplayOrder number
            // and is still removed by Delete.
            sql.Append(" WHERE MCPOC.Enabled = True");
            sql.Append(" AND MCPOC.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPOC.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPOC.ConstructionPackageYear = @ConstructionPackageYear");
            // Ascending DisplayOrder, so categories appended by Insert come last.
            sql.Append(" ORDER BY MCPOC.DisplayOrder");

            // Dapper binds each property to the @-placeholder of the same name.
            var param = new
            {
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageYear = constructionPackageYear
            };

            var result = Connection.Query<ConstructionPackageOrdererCategoryDBEntity>(sql.ToString(), param);
            return result.ToList();
        }

        /// <summary>
        /// 施工パッケージ発注者区分データ挿入
        /// </summary>
        /// <param name="entity">施工パッケージ発注者区分データ</param>
        /// <returns>挿入データ件数</returns>
        public int Insert(ConstructionPackageOrdererCategoryDBEntity entity)
        {
            var sql = new StringBuilder();

            // No column list is given, so the nine values must follow the table's column order.
            sql.Append("INSERT INTO M_ConstructionPackageOrdererCategories");
            sql.Append(" VALUES(");
            sql.Append(" @ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageOrdererCategoryName,");
            // DisplayOrder is one more than the largest order in the same year, month and
            // revision, counting disabled rows. For an empty group MAX gives NULL and COALESCE
            // yields 1. Example: stored orders 1 and 3 give 4.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MCPOC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_ConstructionPackageOrdererCategories MCPOC");
            sql.Append(" WHERE MCPOC.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPOC.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPOC.ConstructionPackageYear = @ConstructionPackageYear),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // DisplayOrder is not sent, because the subquery always derives it and any value set
            // on the entity is ignored.
            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageOrdererCategoryName = entity.ConstructionPackageOrdererCategoryName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // This is a plain INSERT, so a category whose key is already stored is rejected by the
            // server and raises an exception.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 対象データ削除
        /// </summary>
        /// <param name="constructionPackageYear">施工パッケージ適用年</param>
        /// <param name="constructionPackageMonth">施工パッケージ適用月</param>
        /// <param name="constructionPackageRevision">施工パッケージ改訂版</param>
        /// <returns>削除データ件数</returns>
        public int Delete(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision)
        {
            var sql = new StringBuilder();

            // Removes every orderer category of the year, month and revision, enabled or not. This
            // class has no delete for a single category.
            sql.Append("DELETE FROM M_ConstructionPackageOrdererCategories");
            sql.Append(" WHERE ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");

            var param = new
            {
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageYear = constructionPackageYear
            };

            // Returns the number of rows removed, which is 0 for an empty group.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
