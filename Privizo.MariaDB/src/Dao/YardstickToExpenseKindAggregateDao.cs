/*
 * Reads, adds and removes rows of C_YardsticksToExpenseKindAggregates through Dapper over a
 * MySqlConnection. Each method builds its SQL text with a StringBuilder and passes every caller
 * value as a named parameter, so no value is spliced into the SQL. Select and Delete take the same
 * five values (year, month, revision, orderer category code, standard category code) and act on
 * every row matching all of them, whatever its YardstickCode. Because of that, Delete clears
 * exactly the set that Select returns for the same five values. Insert writes one entity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 仕様分類集約紐付テーブル用Daoクラス。
    /// </summary>
    public class YardstickToExpenseKindAggregateDao : BaseDao
    {
        /// <summary>
        /// The connection is handed to the base class, and the methods below run their statements
        /// through its Connection member; nothing here opens or closes it.
        /// </summary>
        public YardstickToExpenseKindAggregateDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 仕様分類集約紐付を全件取得する。
        /// </summary>
        /// <param name="yardstickYear">仕様年</param>
        /// <param name="yardstickMonth">仕様月</param>
        /// <param name="yardstickRevision">仕様改訂番号</param>
        /// <param name="yardstickOrdererCategoryCode">仕様発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">仕様基準区分コード</param>
        /// <returns>仕様分類集約紐付リスト</returns>
        public List<YardstickToExpenseKindAggregateDBEntity> Select(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // Each column is aliased to its own name so that Dapper can map it onto the
            // YardstickToExpenseKindAggregateDBEntity property of the same name. If a column or
            // property is renamed without updating the alias, Dapper skips that column and the
            // property keeps its default.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MBUPTEKA.YardstickYear AS YardstickYear,");
            sql.Append(" MBUPTEKA.YardstickMonth AS YardstickMonth,");
            sql.Append(" MBUPTEKA.YardstickRevision AS YardstickRevision,");
            sql.Append(" MBUPTEKA.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sql.Append(" MBUPTEKA.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sql.Append(" MBUPTEKA.YardstickCode AS YardstickCode,");
            sql.Append(" MBUPTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" MBUPTEKA.DefaultSetting AS DefaultSetting");
            sql.Append(" FROM C_YardsticksToExpenseKindAggregates MBUPTEKA");
            // A row is returned only when all five columns equal the arguments. YardstickCode is
            // not filtered, so every code in the set comes back, and with no ORDER BY the list
            // order is whatever the server produces.
            sql.Append(" WHERE MBUPTEKA.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND MBUPTEKA.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND MBUPTEKA.YardstickRevision = @YardstickRevision");
            sql.Append(" AND MBUPTEKA.YardstickMonth = @YardstickMonth");
            sql.Append(" AND MBUPTEKA.YardstickYear = @YardstickYear");

            // Dapper binds each property of this anonymous object to the @ placeholder of the same
            // name, so the property names must match the placeholders exactly.
            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };

            // ToList runs the query to completion; when no rows match, the result is an empty list
            // rather than null.
            return Connection.Query<YardstickToExpenseKindAggregateDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 仕様分類集約紐付を登録する。
        /// </summary>
        /// <param name="entity">仕様分類集約紐付エンティティ</param>
        /// <returns>成功件数</returns>
        public int Insert(YardstickToExpenseKindAggregateDBEntity entity)
        {
            // No column list is given, so the eight values fill the table's columns by position.
            // Their order here must follow the column order of
            // C_YardsticksToExpenseKindAggregates.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_YardsticksToExpenseKindAggregates");
            sql.Append(" VALUES(");
            sql.Append(" @YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @DefaultSetting)");

            // Dapper reads each @ name from the entity property of the same name and returns the
            // affected row count, 1 for a successful insert.
            return Connection.Execute(sql.ToString(), entity);
        }

        /// <summary>
        /// 仕様分類集約紐付を削除する。
        /// </summary>
        /// <param name="yardstickYear">仕様年</param>
        /// <param name="yardstickMonth">仕様月</param>
        /// <param name="yardstickRevision">仕様改訂番号</param>
        /// <param name="yardstickOrdererCategoryCode">仕様発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">仕様基準区分コード</param>
        /// <returns>成功件数</returns>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // Only the five set values are matched, so all YardstickCode rows of the set are
            // removed in one statement.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM C_YardsticksToExpenseKindAggregates");
            sql.Append(" WHERE YardstickYear = @YardstickYear");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");

            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };

            // Returns the number of rows removed, for example 3 when the set held three rows, or 0
            // when nothing matched.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
