/*
 * Maintains M_YardstickOrdererCategories for one year, month and revision through Dapper on the
 * caller's MySqlConnection. Select returns only enabled categories, in display order. Insert
 * appends a category and lets the database give it the next display number in the same
 * year/month/revision set. Delete clears that whole set at once rather than a single category.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class YardstickOrdererCategoryDao : Bases.BaseDao
    {
        public YardstickOrdererCategoryDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 物件基準_分類発注所属
        /// </summary>
        /// <param name="yardstickYear">物件基準年度</param>
        /// <param name="yardstickMonth">物件基準月度</param>
        /// <param name="yardstickRevision">物件基準改訂版</param>
        /// <returns></returns>
        public List<YardstickOrdererCategoryDBEntity> Select(
            string yardstickYear
            , string yardstickMonth
            , short yardstickRevision)
        {
            // Each column is aliased to its own name, so Dapper maps it to the matching
            // YardstickOrdererCategoryDBEntity property.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MYOC.YardstickYear AS YardstickYear,"); /* 物件基準年度 */
            sb.Append(" MYOC.YardstickMonth AS YardstickMonth,"); /* 物件基準月度 */
            sb.Append(" MYOC.YardstickRevision AS YardstickRevision,"); /* 物件基準改訂版 */
            sb.Append(" MYOC.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,"); /* 物件基準_発注所属分類コード */
            sb.Append(" MYOC.YardstickOrdererCategoryName AS YardstickOrdererCategoryName,"); /* 物件基準_発注所属分類名 */
            sb.Append(" MYOC.DisplayOrder AS DisplayOrder,"); /* 表示順 */
            sb.Append(" MYOC.Enabled AS Enabled,"); /* 有効区分 */
            sb.Append(" MYOC.UpdateUserCode AS UpdateUserCode,"); /* 最終更新者CD */
            sb.Append(" MYOC.UpdateTimestamp AS UpdateTimestamp"); /* 更新日時 */
            sb.Append(" FROM M_YardstickOrdererCategories MYOC");
            // Disabled categories are left out: MariaDB treats TRUE as 1, so only rows whose
            // Enabled is 1 match. A category that exists in the table can therefore still be
            // missing from the list.
            sb.Append(" WHERE MYOC.Enabled = True");
            sb.Append(" AND MYOC.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYOC.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYOC.YardstickYear = @YardstickYear");
            // Sorted by the DisplayOrder that Insert numbers within one year/month/revision.
            sb.Append(" ORDER BY MYOC.DisplayOrder");

            var parameters = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision
            };

            return Connection.Query<YardstickOrdererCategoryDBEntity>(sb.ToString(), parameters).ToList();
        }

        /// <summary>
        /// 物件基準_発注所属分類の登録
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Insert(YardstickOrdererCategoryDBEntity entity)
        {
            StringBuilder sb = new StringBuilder();
            // Placeholders bind by position to the table's columns, since no column list is given,
            // so they must stay in its column order.
            sb.Append("INSERT INTO M_YardstickOrdererCategories");
            sb.Append(" VALUES(");
            sb.Append(" @YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickOrdererCategoryName,");
            // The server computes the display number as one past the current maximum within the
            // same year, month and revision, counting disabled rows too, or 1 when the set is
            // empty. For example, orders 1 to 4 present gives 5. The entity's DisplayOrder is not
            // sent.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MYOC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sb.Append(" FROM M_YardstickOrdererCategories MYOC");
            sb.Append(" WHERE MYOC.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYOC.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYOC.YardstickYear = @YardstickYear),");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var parameters = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickOrdererCategoryName = entity.YardstickOrdererCategoryName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns 1 when the row is stored; a key collision throws a MySqlException.
            return Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// 物件基準_発注分類を削除する
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <returns></returns>
        public int Delete(
            string yardstickYear
            , string yardstickMonth
            , short yardstickRevision)
        {
            // Deletes every category of the given year/month/revision, enabled or not, and returns
            // how many went (0 when the set was empty). Once the set is empty, the next Insert
            // starts display numbering at 1 again.
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickOrdererCategories");
            sb.Append(" WHERE YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");

            var parameters = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision
            };

            return Connection.Execute(sb.ToString(), parameters);
        }
    }
}
