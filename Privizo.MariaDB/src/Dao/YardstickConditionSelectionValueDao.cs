/*
 * Reads, adds and removes rows of M_YardstickConditionSelectionValues through the MySqlConnection
 * given at construction, with Dapper binding parameters and mapping results. Select and Delete
 * narrow by the same five keys (year, month, revision, orderer category code and standard category
 * code), and Delete also narrows by yardstick code. Insert writes one entity per statement, while
 * BulkInsert folds a whole list into a single multi-row INSERT with parameter names suffixed by
 * the row index. Neither insert computes an ordering or sequence value in SQL; all twelve values
 * come from the entities.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Commons;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 基準単価表選定条件選択値の情報に関連するDAOクラスです。
    /// </summary>
    public class YardstickConditionSelectionValueDao : BaseDao
    {
        /// <summary>
        /// <seealso cref="YardstickConditionSelectionValueDao"/>のインスタンスを生成します。
        /// 初期化時に指定された<paramref name="connection"/>がトランザクション制御に使用されます。
        /// </summary>
        /// <param name="connection"></param>
        public YardstickConditionSelectionValueDao(MySqlConnection connection) : base(connection)
        {
        }

        #region Select

        /// <summary>
        /// <seealso cref="YardstickConditionSelectionValueDBEntity"/>の一覧を取得します。
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <returns></returns>
        public List<YardstickConditionSelectionValueDBEntity> Select(string yardstickYear,
                                                                     string yardstickMonth,
                                                                     short yardstickRevision,
                                                                     string yardstickOrdererCategoryCode,
                                                                     string yardstickStandardCategoryCode)
        {
            // The AS aliases give each result column the same name as the entity property it
            // fills, and Dapper uses those names to map the rows.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MYCSV.YardstickYear AS YardstickYear,");
            sb.Append(" MYCSV.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYCSV.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYCSV.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sb.Append(" MYCSV.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sb.Append(" MYCSV.YardstickCode AS YardstickCode,");
            sb.Append(" MYCSV.ConditionCode AS ConditionCode,");
            sb.Append(" MYCSV.Node AS Node,");
            sb.Append(" MYCSV.SelectionValue AS SelectionValue,");
            sb.Append(" MYCSV.Enabled AS Enabled,");
            sb.Append(" MYCSV.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MYCSV.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_YardstickConditionSelectionValues MYCSV");

            // Only the five shared keys are filtered, so rows of every yardstick code, condition
            // code and node under that period and category pair come back together, in no
            // specified order.
            sb.Append(" WHERE MYCSV.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYCSV.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYCSV.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYCSV.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYCSV.YardstickYear = @YardstickYear");

            // Each member name matches an @ placeholder in the WHERE clause, and Dapper binds the
            // values by those names.
            var parameters = new {
                                     YardstickYear = yardstickYear,
                                     YardstickMonth = yardstickMonth,
                                     YardstickRevision = yardstickRevision,
                                     YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                                     YardstickStandardCategoryCode = yardstickStandardCategoryCode
                                 };

            // The list is empty, not null, when no row matches.
            return Connection.Query<YardstickConditionSelectionValueDBEntity>(sb.ToString(), parameters).ToList();
        }
        #endregion

        #region Insert

        /// <summary>
        /// <seealso cref="YardstickConditionSelectionValueDBEntity"/>の情報データを登録します。
        /// </summary>
        /// <param name="entity"></param>
        public int Insert(YardstickConditionSelectionValueDBEntity entity)
        {
            // VALUES is positional and has no column list, so the twelve placeholders must follow
            // the table's column order exactly; BulkInsert repeats that same order for each of its
            // rows.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickConditionSelectionValues");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @ConditionCode,");
            sb.Append(" @Node,");
            sb.Append(" @SelectionValue,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // Enabled is passed straight from the entity here, whereas BulkInsert first converts
            // it with QueryHelper.ConvertBoolToInt; both paths write to the same column.
            var parameters = new {
                                     entity.YardstickYear,
                                     entity.YardstickMonth,
                                     entity.YardstickRevision,
                                     entity.YardstickOrdererCategoryCode,
                                     entity.YardstickStandardCategoryCode,
                                     entity.YardstickCode,
                                     entity.ConditionCode,
                                     entity.Node,
                                     entity.SelectionValue,
                                     entity.Enabled,
                                     entity.UpdateUserCode,
                                     entity.UpdateTimestamp
                                 };

            // Returns the affected row count from Execute, 1 on success.
            return Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// 基準単価表選定条件の選択値情報を登録します。
        /// </summary>
        /// <param name="entityList"></param>
        public int BulkInsert(List<YardstickConditionSelectionValueDBEntity> entityList)
        {
            // An empty list returns 0 without touching the database, because a VALUES clause with
            // no tuples would not be valid SQL; a null list makes Any throw ArgumentNullException.
            if (!entityList.Any()) {
                return 0;
            }

            // All the rows go into one INSERT statement, so the server gets a single round trip
            // however many entities the list holds.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickConditionSelectionValues");
            sb.Append(" VALUES ");

            // DynamicParameters is used because the parameter set is built at run time, and an
            // anonymous object cannot hold a variable number of members.
            var parameters = new DynamicParameters();

            // Each entity gets twelve parameters suffixed with its index, which keeps every name
            // unique across rows. For example, a list of two entities yields @YardstickYear0
            // through @UpdateTimestamp0, then a comma and a newline, then @YardstickYear1 through
            // @UpdateTimestamp1: 24 parameters in all. In general, n entities need 12 × n
            // parameters.
            for (var i = 0; i < entityList.Count; i++) {
                // The separator is written before every row except the first, so no comma is left
                // dangling after the last tuple.
                if (i > 0) {
                    sb.AppendLine(",");
                }

                sb.Append("(");
                sb.Append("  @YardstickYear" + i);
                sb.Append(", @YardstickMonth" + i);
                sb.Append(", @YardstickRevision" + i);
                sb.Append(", @YardstickOrdererCategoryCode" + i);
                sb.Append(", @YardstickStandardCategoryCode" + i);
                sb.Append(", @YardstickCode" + i);
                sb.Append(", @ConditionCode" + i);
                sb.Append(", @Node" + i);
                sb.Append(", @SelectionValue" + i);
                sb.Append(", @Enabled" + i);
                sb.Append(", @UpdateUserCode" + i);
                sb.Append(", @UpdateTimestamp" + i);
                sb.Append(")");

                // Names are added without the @ that the SQL text uses, and Dapper matches the two
                // forms. The index suffix here must equal the one written into the SQL for the
                // same i, or the placeholder goes unbound.
                parameters.Add("YardstickYear" + i, entityList[i].YardstickYear);
                parameters.Add("YardstickMonth" + i, entityList[i].YardstickMonth);
                parameters.Add("YardstickRevision" + i, entityList[i].YardstickRevision);
                parameters.Add("YardstickOrdererCategoryCode" + i, entityList[i].YardstickOrdererCategoryCode);
                parameters.Add("YardstickStandardCategoryCode" + i, entityList[i].YardstickStandardCategoryCode);
                parameters.Add("YardstickCode" + i, entityList[i].YardstickCode);
                parameters.Add("ConditionCode" + i, entityList[i].ConditionCode);
                parameters.Add("Node" + i, entityList[i].Node);
                parameters.Add("SelectionValue" + i, entityList[i].SelectionValue);
                // Enabled is converted to an int before binding, unlike in the single-row Insert.
                parameters.Add("Enabled" + i, QueryHelper.ConvertBoolToInt(entityList[i].Enabled));
                parameters.Add("UpdateUserCode" + i, entityList[i].UpdateUserCode);
                parameters.Add("UpdateTimestamp" + i, entityList[i].UpdateTimestamp);
            }

            // Returns the total affected row count, which equals the list's length when every row
            // is inserted.
            return Connection.Execute(sb.ToString(), parameters);
        }
        #endregion

        #region Delete

        /// <summary>
        /// <seealso cref="YardstickConditionSelectionValueDBEntity"/>の情報データを削除します。
        /// 削除データは、各キーで指定します。
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <param name="yardstickCode"></param>
        public int Delete(string yardstickYear,
                          string yardstickMonth,
                          short yardstickRevision,
                          string yardstickOrdererCategoryCode,
                          string yardstickStandardCategoryCode,
                          string yardstickCode)
        {
            // Removes every selection value row of one yardstick code under the five shared keys,
            // across all of its condition codes and nodes.
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickConditionSelectionValues");

            sb.Append(" WHERE YardstickCode = @YardstickCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");

            // The anonymous members supply the six key values for the placeholders in the WHERE
            // clause.
            var parameters = new { yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode, yardstickCode };

            // Returns the number of deleted rows, or 0 when nothing matched.
            return Connection.Execute(sb.ToString(), parameters);
        }
        #endregion
    }
}
