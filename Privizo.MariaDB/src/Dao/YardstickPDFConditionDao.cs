/*
 * Stores and reads rows of M_YardstickPDFConditions through Dapper on the caller's
 * MySqlConnection. Rows are grouped by year, month, revision, orderer category and standard
 * category, and identified within a group by yardstick code. Select lists one group ordered by
 * yardstick code, Insert writes one row as given with no upsert, and Delete removes the rows of
 * one yardstick code in one group. All values are bound as @-named parameters, never concatenated
 * into the SQL.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class YardstickPDFConditionDao : Bases.BaseDao
    {
        public YardstickPDFConditionDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 物件基準別PDF条件一覧を取得する
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <returns></returns>
        public List<YardstickPDFConditionDBEntity> Select(
            string yardstickYear
            , string yardstickMonth
            , short yardstickRevision
            , string yardstickOrdererCategoryCode
            , string yardstickStandardCategoryCode)
        {
            // Columns are selected by name under the MYPC alias, so Dapper fills the
            // YardstickPDFConditionDBEntity properties of the same names; the row carries only its
            // keys, UpdateDate, Enabled and the update audit fields.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MYPC.YardstickYear,");
            sb.Append(" MYPC.YardstickMonth,");
            sb.Append(" MYPC.YardstickRevision,");
            sb.Append(" MYPC.YardstickOrdererCategoryCode,");
            sb.Append(" MYPC.YardstickStandardCategoryCode,");
            sb.Append(" MYPC.YardstickCode,");
            sb.Append(" MYPC.UpdateDate,");
            sb.Append(" MYPC.Enabled,");
            sb.Append(" MYPC.UpdateUserCode,");
            sb.Append(" MYPC.UpdateTimestamp");
            sb.Append(" FROM M_YardstickPDFConditions MYPC");
            // All five group keys must match, and Enabled is not filtered, so disabled rows are
            // returned too; a null key never matches and gives an empty list.
            sb.Append(" WHERE MYPC.YardstickYear = @YardstickYear");
            sb.Append(" AND MYPC.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYPC.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYPC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYPC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            // Sorted by YardstickCode rather than by a display order, so the list follows the
            // codes themselves.
            sb.Append(" ORDER BY MYPC.YardstickCode");

            var parameters = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };

            // ToList returns a fully loaded list, empty rather than null when the group has no
            // rows.
            return Connection.Query<YardstickPDFConditionDBEntity>(sb.ToString(), parameters).ToList();
        }

        /// <summary>
        /// 物件基準PDF条件を登録する
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Insert(YardstickPDFConditionDBEntity entity)
        {
            // Values bind by position to the table's ten columns, since no column list is given,
            // so their order must follow the column order of M_YardstickPDFConditions.
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickPDFConditions");
            sb.Append(" VALUES (");
            sb.Append(" @YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @UpdateDate,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp) ");

            var parameters = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                UpdateDate = entity.UpdateDate,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns 1 when the row is stored; with no ON DUPLICATE KEY clause, a key collision
            // throws a MySqlException instead.
            return Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// 物件基準PDF条件を削除する
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <param name="yardstickCode"></param>
        /// <returns></returns>
        public int Delete(
            string yardstickYear
            , string yardstickMonth
            , short yardstickRevision
            , string yardstickOrdererCategoryCode
            , string yardstickStandardCategoryCode
            , string yardstickCode)
        {
            // Removes the rows of one yardstick code in one group; all six values must match, so a
            // null argument deletes nothing.
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickPDFConditions");
            sb.Append(" WHERE YardstickYear = @YardstickYear");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickCode = @YardstickCode");

            var parameters = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode
            };

            // Returns the number of rows removed, 0 when nothing matched.
            return Connection.Execute(sb.ToString(), parameters);
        }
    }
}
