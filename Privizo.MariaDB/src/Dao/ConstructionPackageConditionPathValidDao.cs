/*
 * Reads, adds and removes rows of M_ConstructionPackageConditionPathValids through Dapper, using
 * the MySqlConnection held by the base class. Each row carries the six-part package key, a
 * condition code, the Enabled flag and update columns. Select fetches every row of one package
 * set, Insert writes a single row, and Delete removes the rows of one package within a set. SQL
 * text is assembled from fixed fragments, and all caller values are bound as named parameters. No
 * state is shared between calls apart from the connection.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// M_工事パッケージ条件付属Path適用可否テーブルに関するDaoです。
    /// </summary>
    public class ConstructionPackageConditionPathValidDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションオブジェクト</param>
        public ConstructionPackageConditionPathValidDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 選択します。
        /// </summary>
        /// <param name="constructionPackageYear">工事パッケージ年度</param>
        /// <param name="constructionPackageMonth">工事パッケージ月</param>
        /// <param name="constructionPackageRevision">工事パッケージ版数</param>
        /// <param name="constructionPackageOrdererCategoryCode">工事パッケージ発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">工事パッケージ区分コード</param>
        /// <returns>DBエンティティのリスト</returns>
        public List<ConstructionPackageConditionPathValidDBEntity> Select(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode)
        {
            // The statement is built from constant fragments; the five filter values arrive only
            // through the parameter object below.
            var sqlBuilder = new StringBuilder();

            sqlBuilder.Append("SELECT");
            // Aliases keep each column name equal to a
            // ConstructionPackageConditionPathValidDBEntity property so Dapper can map by name,
            // and changing one side means changing the other.
            sqlBuilder.Append(" MCPCPV.ConstructionPackageYear AS ConstructionPackageYear,");
            sqlBuilder.Append(" MCPCPV.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sqlBuilder.Append(" MCPCPV.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sqlBuilder.Append(" MCPCPV.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sqlBuilder.Append(" MCPCPV.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sqlBuilder.Append(" MCPCPV.ConstructionPackageCode AS ConstructionPackageCode,");
            // This table holds a single ConditionCode per row, with no sequence or item-code
            // columns.
            sqlBuilder.Append(" MCPCPV.ConditionCode AS ConditionCode,");
            sqlBuilder.Append(" MCPCPV.Enabled AS Enabled,");
            sqlBuilder.Append(" MCPCPV.UpdateUserCode AS UpdateUserCode,");
            sqlBuilder.Append(" MCPCPV.UpdateTimestamp AS UpdateTimestamp");
            sqlBuilder.Append(" FROM M_ConstructionPackageConditionPathValids MCPCPV");
            // All five package-set key parts must match. A set with no rows produces an empty
            // list, not null.
            sqlBuilder.Append(" WHERE MCPCPV.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sqlBuilder.Append(" AND MCPCPV.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuilder.Append(" AND MCPCPV.ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuilder.Append(" AND MCPCPV.ConstructionPackageMonth = @ConstructionPackageMonth");
            // With no ORDER BY, the row order is whatever the database returns.
            sqlBuilder.Append(" AND MCPCPV.ConstructionPackageYear = @ConstructionPackageYear");

            // Each property name here is the name of an @ placeholder in the WHERE clause, and the
            // short revision is bound with its own type.
            var p = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            // ToList materialises every matching row into the returned List.
            return Connection.Query<ConstructionPackageConditionPathValidDBEntity>(sqlBuilder.ToString(), p).ToList();
        }

        /// <summary>
        /// 挿入します。
        /// </summary>
        /// <param name="entity">DBエンティティ</param>
        /// <returns>影響を受けた行数</returns>
        public int Insert(
            ConstructionPackageConditionPathValidDBEntity entity)
        {
            // Writes one row with a positional VALUES list and no column names. The ten
            // placeholders must stay in the table's column order and match its column count.
            var sqlBuilder = new StringBuilder();

            sqlBuilder.Append("INSERT INTO M_ConstructionPackageConditionPathValids");
            sqlBuilder.Append(" VALUES ");
            sqlBuilder.Append("(@ConstructionPackageYear,");
            sqlBuilder.Append(" @ConstructionPackageMonth,");
            sqlBuilder.Append(" @ConstructionPackageRevision,");
            sqlBuilder.Append(" @ConstructionPackageOrdererCategoryCode,");
            sqlBuilder.Append(" @ConstructionPackageStandardCategoryCode,");
            sqlBuilder.Append(" @ConstructionPackageCode,");
            sqlBuilder.Append(" @ConditionCode,");
            // Enabled is bound directly from the entity, without conversion.
            sqlBuilder.Append(" @Enabled,");
            sqlBuilder.Append(" @UpdateUserCode,");
            sqlBuilder.Append(" @UpdateTimestamp)");

            // Each name must match a placeholder above; a missing property leaves its placeholder
            // without a value.
            var p = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageCode = entity.ConstructionPackageCode,
                ConditionCode = entity.ConditionCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected row count, 1 for a written row. Database errors come back as
            // exceptions from the driver, not as 0.
            return Connection.Execute(sqlBuilder.ToString(), p);
        }

        /// <summary>
        /// 削除を行います。
        /// </summary>
        /// <param name="constructionPackageYear">工事パッケージ年度</param>
        /// <param name="constructionPackageMonth">工事パッケージ月</param>
        /// <param name="constructionPackageRevision">工事パッケージ版数</param>
        /// <param name="constructionPackageOrdererCategoryCode">工事パッケージ発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">工事パッケージ区分コード</param>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <returns>影響を受けた行数</returns>
        public int Delete(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode,
            string constructionPackageCode)
        {
            // Deletes every row of one package, matched by package code and the five set-key parts
            // used by Select. Other packages in the set keep their rows.
            var sqlBuilder = new StringBuilder();

            sqlBuilder.Append("DELETE FROM M_ConstructionPackageConditionPathValids");
            // The six conditions are joined with AND, so a partial key match deletes nothing.
            sqlBuilder.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");
            sqlBuilder.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sqlBuilder.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuilder.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuilder.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuilder.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");

            // The names must match the six WHERE placeholders, with revision kept as a short.
            var p = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                ConstructionPackageCode = constructionPackageCode
            };

            // Returns the number of rows deleted. A key with no rows yields 0 without error.
            return Connection.Execute(sqlBuilder.ToString(), p);
        }
    }
}
