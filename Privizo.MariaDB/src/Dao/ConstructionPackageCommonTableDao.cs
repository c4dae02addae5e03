/*
 * Manages the list of common tables in a construction package. A package is keyed by year, month,
 * revision, orderer category code and standard category code, and each table is further keyed by
 * CommonTableCode. Select returns a package's tables sorted by DisplayOrder.
 * InsertOnDuplicateKeyUpdate either appends a table at the end of that order or updates an
 * existing one in place. CopyInsert writes a row with the DisplayOrder the caller supplies. Delete
 * removes one table's row but leaves M_ConstructionPackageCommonTableCells alone;
 * ConstructionPackageCommonTableCellDao.Delete takes the same six keys to remove the cells.
 */
using System.Collections.Generic;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Text;
using System.Linq;
using MySql.Data.MySqlClient;
using Dapper;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 積算書共通テーブルダオ
    /// </summary>
    public class ConstructionPackageCommonTableDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao; every method below runs on its Connection member.
        /// </summary>
        public ConstructionPackageCommonTableDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// データ検索
        /// </summary>
        /// <param name="constructionPackageYear">積算書年</param>
        /// <param name="constructionPackageMonth">積算書月</param>
        /// <param name="constructionPackageRevision">積算書修正版数</param>
        /// <param name="constructionPackageOrdererCategoryCode">積算書発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">積算書標準区分コード</param>
        /// <returns>積算書共通テーブルリスト</returns>
        public List<ConstructionPackageCommonTableDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            // Column names map directly to entity properties, since Dapper matches them by name.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" ConstructionPackageYear,");
            sql.Append(" ConstructionPackageMonth,");
            sql.Append(" ConstructionPackageRevision,");
            sql.Append(" ConstructionPackageOrdererCategoryCode,");
            sql.Append(" ConstructionPackageStandardCategoryCode,");
            sql.Append(" CommonTableCode,");
            sql.Append(" CommonTableNumber,");
            sql.Append(" CommonTableTitle,");
            sql.Append(" DisplayOrder,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageCommonTables");
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            // Sorting by DisplayOrder returns the tables in the order that
            // InsertOnDuplicateKeyUpdate assigned or CopyInsert copied.
            sql.Append(" ORDER BY DisplayOrder");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            // Returns a list, which is empty when the package has no tables.
            return Connection.Query<ConstructionPackageCommonTableDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 積算書共通テーブル登録(重複なら更新）
        /// </summary>
        /// <param name="entity">積算書共通テーブルDBエンティティ</param>
        /// <returns>影響を受けた行数</returns>
        public int InsertOnDuplicateKeyUpdate(ConstructionPackageCommonTableDBEntity entity)
        {
            var sql = new StringBuilder();

            // Uses positional VALUES, so the order of the twelve values must follow the table's
            // columns.
            sql.Append("INSERT INTO M_ConstructionPackageCommonTables");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableNumber,");
            sql.Append(" @CommonTableTitle,");
            // The subquery fills DisplayOrder with the position after the last table in the same
            // package.
            sql.Append(" (SELECT");
            // With no tables yet, MAX is NULL and COALESCE gives 1. When the highest order is 3,
            // the new table gets 4.
            sql.Append(" COALESCE(MAX(MCPCT.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_ConstructionPackageCommonTables MCPCT");
            sql.Append(" WHERE MCPCT.ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND MCPCT.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPCT.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPCT.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPCT.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // When the row collides with an existing key, only the number, title, Enabled flag and
            // update fields change. DisplayOrder keeps its old value, and the computed position is
            // discarded.
            sql.Append(" ON DUPLICATE KEY UPDATE");
            sql.Append(" CommonTableNumber = @CommonTableNumber,");
            sql.Append(" CommonTableTitle = @CommonTableTitle,");
            sql.Append(" Enabled = @Enabled,");
            sql.Append(" UpdateUserCode = @UpdateUserCode,");
            sql.Append(" UpdateTimestamp = @UpdateTimestamp");

            // DisplayOrder has no parameter, because the subquery computes it. The key
            // placeholders are used twice, in VALUES and in the subquery.
            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableNumber = entity.CommonTableNumber,
                CommonTableTitle = entity.CommonTableTitle,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // With MySQL and MariaDB's default flags, ON DUPLICATE KEY UPDATE reports 1 for an
            // insert, 2 for a changed row and 0 when the existing row already had these values.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 積算書共通テーブル複製登録
        /// </summary>
        /// <param name="entity">積算書共通テーブルDBエンティティ</param>
        /// <returns>影響を受けた行数</returns>
        public int CopyInsert(ConstructionPackageCommonTableDBEntity entity)
        {
            // Unlike InsertOnDuplicateKeyUpdate, this has no duplicate handling, so a key
            // collision makes the insert fail instead of updating.
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageCommonTables");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableNumber,");
            sql.Append(" @CommonTableTitle,");
            // Takes DisplayOrder from the entity, so a copied table keeps the position it had in
            // its source package.
            sql.Append(" @DisplayOrder,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableNumber = entity.CommonTableNumber,
                CommonTableTitle = entity.CommonTableTitle,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count, which is 1 for the copied row.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="constructionPackageYear">積算書年</param>
        /// <param name="constructionPackageMonth">積算書月</param>
        /// <param name="constructionPackageRevision">積算書修正版数</param>
        /// <param name="constructionPackageOrdererCategoryCode">積算書発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">積算書標準区分コード</param>
        /// <param name="commonTableCode">共通テーブルコード</param>
        /// <returns>影響を受けた行数</returns>
        public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode, string commonTableCode)
        {
            var sql = new StringBuilder();

            // Matches one table by the five package keys plus CommonTableCode. The other tables
            // keep their DisplayOrder values, so the numbering can have a gap afterwards.
            sql.Append("DELETE FROM M_ConstructionPackageCommonTables");
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND CommonTableCode = @CommonTableCode");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                CommonTableCode = commonTableCode
            };

            // Returns the number of table rows removed, which is 0 or 1 for this key set.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
