/*
 * Reads, adds and removes rows of M_ConstructionPackageStandardCategories through the connection
 * handed to the base class. Every method is scoped by the four-part key of year, month, revision
 * and orderer category code. Each method builds its SQL in a StringBuilder, binds its arguments
 * through an anonymous object whose property names match the @ placeholders, and passes both to
 * Dapper. Select returns only enabled rows in display order, and Insert appends a row at the end
 * of that order. Delete clears the whole four-key group, so rows inserted after a Delete start
 * their display order again at 1.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 標準カテゴリテーブル操作クラス
    /// </summary>
    public class ConstructionPackageStandardCategoryDao : Dao.Bases.BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション情報</param>
        public ConstructionPackageStandardCategoryDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データベースから、指定した年度・月・改定回数・発注者区分コードに紐づいた標準カテゴリを取得する
        /// </summary>
        /// <param name="constructionPackageYear">年度</param>
        /// <param name="constructionPackageMonth">月</param>
        /// <param name="constructionPackageRevision">改定回数</param>
        /// <param name="constructionPackageOrdererCategoryCode">発注者区分コード</param>
        /// <returns>年度・月・改定回数・発注者区分コードに紐づいた標準カテゴリ</returns>
        public List<ConstructionPackageStandardCategoryDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode)
        {
            // Every piece after SELECT begins with a space so the parts join into one statement;
            // without that space two keywords would run together and the SQL would not parse.
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("SELECT");
            // Each column is aliased to its own name, which is the name Dapper matches to a
            // ConstructionPackageStandardCategoryDBEntity property; if an alias stops matching,
            // that property silently keeps its default value.
            sqlBuf.Append(" MCPSC.ConstructionPackageYear AS ConstructionPackageYear,");
            sqlBuf.Append(" MCPSC.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sqlBuf.Append(" MCPSC.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sqlBuf.Append(" MCPSC.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sqlBuf.Append(" MCPSC.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sqlBuf.Append(" MCPSC.ConstructionPackageStandardCategoryName AS ConstructionPackageStandardCategoryName,");
            sqlBuf.Append(" MCPSC.DisplayOrder AS DisplayOrder,");
            sqlBuf.Append(" MCPSC.Enabled AS Enabled,");
            sqlBuf.Append(" MCPSC.UpdateUserCode AS UpdateUserCode,");
            sqlBuf.Append(" MCPSC.UpdateTimestamp AS UpdateTimestamp");
            sqlBuf.Append(" FROM M_ConstructionPackageStandardCategories MCPSC");
            // Disabled rows are left out here, although Delete and the DisplayOrder subquery in
            // Insert both still see them.
            sqlBuf.Append(" WHERE MCPSC.Enabled = True");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageYear = @ConstructionPackageYear");
            // Rows come back in ascending DisplayOrder; rows that share a DisplayOrder have no
            // defined order between them.
            sqlBuf.Append(" ORDER BY MCPSC.DisplayOrder");

            // Property names must equal the @ placeholders exactly; the revision is sent as a
            // short and the other three keys as strings.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode
            };

            // ToList reads every row before returning. No match gives an empty list, not null. A
            // null argument is sent as SQL NULL, which never satisfies '=', so it also yields an
            // empty list.
            return Connection.Query<ConstructionPackageStandardCategoryDBEntity>(sqlBuf.ToString(), param).ToList();
        }

        /// <summary>
        /// データベースに、指定した標準カテゴリを登録する
        /// </summary>
        /// <param name="entity">標準カテゴリ</param>
        /// <returns>挿入件数</returns>
        public int Insert(ConstructionPackageStandardCategoryDBEntity entity)
        {
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("INSERT INTO M_ConstructionPackageStandardCategories");
            // No column list is given, so values fill the table's columns by position: year,
            // month, revision, orderer category, category code, name, display order, enabled,
            // updater and timestamp. Any change to the table's column order must be mirrored here.
            sqlBuf.Append(" VALUES(");
            sqlBuf.Append(" @ConstructionPackageYear,");
            sqlBuf.Append(" @ConstructionPackageMonth,");
            sqlBuf.Append(" @ConstructionPackageRevision,");
            sqlBuf.Append(" @ConstructionPackageOrdererCategoryCode,");
            sqlBuf.Append(" @ConstructionPackageStandardCategoryCode,");
            sqlBuf.Append(" @ConstructionPackageStandardCategoryName,");
            // DisplayOrder is not taken from the entity; this scalar subquery computes it within
            // the same four-key group.
            sqlBuf.Append(" (SELECT");
            // MAX is NULL for an empty group, so COALESCE gives 1 to the first row. With existing
            // orders 1, 2 and 5, the new row gets 6, and any gaps are left as they are.
            sqlBuf.Append(" COALESCE(MAX(MCPSC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sqlBuf.Append(" FROM M_ConstructionPackageStandardCategories MCPSC");
            // The subquery has no Enabled filter, so disabled rows in the group still push the
            // next order upward.
            sqlBuf.Append(" WHERE MCPSC.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageYear = @ConstructionPackageYear),");
            sqlBuf.Append(" @Enabled,");
            sqlBuf.Append(" @UpdateUserCode,");
            sqlBuf.Append(" @UpdateTimestamp)");

            // entity.DisplayOrder is not bound, because the value comes from the subquery above.
            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageStandardCategoryName = entity.ConstructionPackageStandardCategoryName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected row count, normally 1; a row the database rejects surfaces as
            // an exception from the driver rather than as 0.
            return Connection.Execute(sqlBuf.ToString(), param);
        }

        /// <summary>
        /// 指定した年度・月・改定回数・発注者区分コードに紐づいた標準カテゴリを削除する
        /// </summary>
        /// <param name="constructionPackageYear">年度</param>
        /// <param name="constructionPackageMonth">月</param>
        /// <param name="constructionPackageRevision">改定回数</param>
        /// <param name="constructionPackageOrdererCategoryCode">発注者区分コード</param>
        /// <returns>削除件数</returns>
        public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode)
        {
            StringBuilder sqlBuf = new StringBuilder();

            // Matches on the four keys only, with no Enabled condition, so disabled rows in the
            // group are removed as well.
            sqlBuf.Append("DELETE FROM M_ConstructionPackageStandardCategories");
            sqlBuf.Append(" WHERE ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuf.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuf.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuf.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode
            };

            // Returns how many rows were deleted: 0 when the group is empty or when any argument
            // is null.
            return Connection.Execute(sqlBuf.ToString(), param);
        }
    }
}
