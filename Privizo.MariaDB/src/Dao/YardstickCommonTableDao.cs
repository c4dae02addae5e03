/*
 * Reads and writes rows of M_YardstickCommonTables through Dapper on the MySqlConnection handed to
 * the base class. Every row belongs to a scope made of year, month, revision, orderer category
 * code and standard category code. Select returns one scope's rows sorted by DisplayOrder.
 * InsertOnDuplicateKeyUpdate adds a row or overwrites an existing one, placing new rows at the end
 * of their scope. CopyInsert writes a row with the DisplayOrder it already carries, and Delete
 * removes rows by scope plus CommonTableCode. Each method builds one parameterized statement and
 * runs it at once, so the calls need no set order.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// YardstickCommonTableのDAOクラスです。
    /// </summary>
    public class YardstickCommonTableDao : BaseDao
    {
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="connection">コネクション</param>
        public YardstickCommonTableDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 共通表を取得します。
        /// </summary>
        /// <param name="yardstickYear">目安額年度</param>
        /// <param name="yardstickMonth">目安額月</param>
        /// <param name="yardstickRevision">リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">目安額発注区分コード</param>
        /// <param name="yardstickStandardCategoryCode">目安額積算区分コード</param>
        /// <returns>YardstickCommonTableのリスト</returns>
        public List<YardstickCommonTableDBEntity> Select(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // The five scope values are bound as parameters, not spliced into the text. All five
            // must match, so one wrong value yields an empty list rather than an error.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" YardstickYear,");
            sql.Append(" YardstickMonth,");
            sql.Append(" YardstickRevision,");
            sql.Append(" YardstickOrdererCategoryCode,");
            sql.Append(" YardstickStandardCategoryCode,");
            sql.Append(" CommonTableCode,");
            sql.Append(" CommonTableNumber,");
            sql.Append(" CommonTableTitle,");
            sql.Append(" DisplayOrder,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_YardstickCommonTables");
            sql.Append(" WHERE YardstickYear = @YardstickYear");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            // Sorting by DisplayOrder returns rows in the order InsertOnDuplicateKeyUpdate
            // assigns. Example: rows stored with orders 3, 1 and 2 come back as 1, 2, 3, whatever
            // their CommonTableCode.
            sql.Append(" ORDER BY DisplayOrder");

            // The property names of this anonymous object must match the @ names in the SQL text,
            // because Dapper binds parameters by name.
            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };

            // Dapper maps each selected column to the entity property of the same name, and ToList
            // hands the rows back as a List.
            return Connection.Query<YardstickCommonTableDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 共通表を登録します（既に存在する場合は更新、表示順は自動採番）。
        /// </summary>
        /// <param name="entity">YardstickCommonTableDBEntity</param>
        /// <returns>戻り値</returns>
        public int InsertOnDuplicateKeyUpdate(YardstickCommonTableDBEntity entity)
        {
            // The statement is INSERT ... VALUES with no column list, so values are matched to the
            // table's columns by position. The order below must follow the table's column order,
            // and a column added to the table breaks this statement.
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_YardstickCommonTables");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableNumber,");
            sql.Append(" @CommonTableTitle,");
            // DisplayOrder is computed in the database as one more than the largest DisplayOrder
            // in the same five-key scope. When the scope has no rows, MAX gives NULL and COALESCE
            // falls back to 1. Example: a scope holding orders 1, 2 and 4 gives the new row 5.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MYCT.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_YardstickCommonTables MYCT");
            sql.Append(" WHERE MYCT.YardstickYear = @YardstickYear");
            sql.Append(" AND MYCT.YardstickMonth = @YardstickMonth");
            sql.Append(" AND MYCT.YardstickRevision = @YardstickRevision");
            sql.Append(" AND MYCT.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND MYCT.YardstickStandardCategoryCode = @YardstickStandardCategoryCode),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // When the row collides with an existing key, only these five columns are overwritten.
            // DisplayOrder is not in this list, so an existing row keeps its place and the
            // computed value is dropped.
            sql.Append(" ON DUPLICATE KEY UPDATE");
            sql.Append(" CommonTableNumber = @CommonTableNumber,");
            sql.Append(" CommonTableTitle = @CommonTableTitle,");
            sql.Append(" Enabled = @Enabled,");
            sql.Append(" UpdateUserCode = @UpdateUserCode,");
            sql.Append(" UpdateTimestamp = @UpdateTimestamp");

            var param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableNumber = entity.CommonTableNumber,
                CommonTableTitle = entity.CommonTableTitle,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count Dapper reports for the statement. For ON DUPLICATE
            // KEY UPDATE, an update can be counted differently from an insert, so do not read this
            // value as a row total.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 共通表を複製登録をします（表示順は既存の値を使用）。
        /// </summary>
        /// <param name="entity">YardstickCommonTableDBEntity</param>
        /// <returns>戻り値</returns>
        public int CopyInsert(YardstickCommonTableDBEntity entity)
        {
            // This uses the same positional column layout as InsertOnDuplicateKeyUpdate. Here
            // DisplayOrder comes from the entity, so a copied row keeps its source order instead
            // of being appended.
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_YardstickCommonTables");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableNumber,");
            sql.Append(" @CommonTableTitle,");
            sql.Append(" @DisplayOrder,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            // There is no ON DUPLICATE KEY clause here, so a row whose key already exists is not
            // merged into the stored one; the database rejects it.
            sql.Append(" @UpdateTimestamp)");

            // DisplayOrder is bound from the entity here because the SQL above uses @DisplayOrder
            // instead of a subquery.
            var param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableNumber = entity.CommonTableNumber,
                CommonTableTitle = entity.CommonTableTitle,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 共通表を削除します。
        /// </summary>
        /// <param name="yardstickYear">目安額年度</param>
        /// <param name="yardstickMonth">目安額月</param>
        /// <param name="yardstickRevision">リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">目安額発注区分コード</param>
        /// <param name="yardstickStandardCategoryCode">目安額積算区分コード</param>
        /// <param name="commonTableCode">表コード</param>
        /// <returns>戻り値</returns>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string commonTableCode)
        {
            // The statement matches the five scope keys plus CommonTableCode, so only rows of that
            // table code in that scope are removed. Rows in M_YardstickCommonTableRemarks are
            // untouched; that table has its own Delete taking the same six values.
            var sql = new StringBuilder();

            sql.Append("DELETE FROM M_YardstickCommonTables");
            sql.Append(" WHERE YardstickYear = @YardstickYear");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND CommonTableCode = @CommonTableCode");

            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                CommonTableCode = commonTableCode
            };

            // Returns the number of rows removed. A result of 0 means nothing matched, not an
            // error.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
