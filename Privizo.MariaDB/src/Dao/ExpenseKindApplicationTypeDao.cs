/*
 * Stores the application-type names attached to an expense kind in M_ExpenseKindApplicationTypes.
 * Rows are scoped by year, month, revision and category code, and within that by expense kind
 * code. Select reads all names of one category, and Insert appends a name, letting the database
 * number its Sequence within that one expense kind. Delete drops every name of one expense kind at
 * once. SQL is built in a StringBuilder and executed through Dapper with named parameters.
 */
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using Dapper;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MariaDB.Dao
{
    public class ExpenseKindApplicationTypeDao : BaseDao
    {
        public ExpenseKindApplicationTypeDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// Has no ORDER BY, so row order is up to the server, and there is no Enabled filter.
        /// Enabled, UpdateUserCode and UpdateTimestamp are not selected, so those entity properties
        /// stay at their type defaults.
        /// </summary>
        public List<ExpenseKindApplicationTypeDBEntity> Select(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("SELECT");
            stringBuilder.Append(" ExpenseKindYear,");
            stringBuilder.Append(" ExpenseKindMonth,");
            stringBuilder.Append(" ExpenseKindRevision,");
            stringBuilder.Append(" ExpenseKindCategoryCode,");
            stringBuilder.Append(" ExpenseKindCode,");
            stringBuilder.Append(" Sequence,");
            stringBuilder.Append(" ApplicationTypeName");

            stringBuilder.Append(" FROM M_ExpenseKindApplicationTypes");

            stringBuilder.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            stringBuilder.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            stringBuilder.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            stringBuilder.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");

            var listValue = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode
            };
            var results = Connection.Query<ExpenseKindApplicationTypeDBEntity>(sql: stringBuilder.ToString(), param: listValue);

            return results.ToList();
        }

        /// <summary>
        /// Sequenceは最大値を採番して登録する。
        /// </summary>
        public int Insert(ExpenseKindApplicationTypeDBEntity entity)
        {
            // The nine values fill the columns by position, with the subquery's result in the
            // sixth place, so the column order of the table must match.
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("INSERT INTO M_ExpenseKindApplicationTypes");
            stringBuilder.Append(" VALUES ");
            stringBuilder.Append("(@ExpenseKindYear,");
            stringBuilder.Append(" @ExpenseKindMonth,");
            stringBuilder.Append(" @ExpenseKindRevision,");
            stringBuilder.Append(" @ExpenseKindCategoryCode,");
            stringBuilder.Append(" @ExpenseKindCode,");
            // The subquery numbers only within year, month, revision, category and expense kind
            // code. An expense kind with no names gets 1, and one that already holds 1 and 2 gets
            // 3.
            stringBuilder.Append(" (SELECT");
            stringBuilder.Append(" COALESCE(MAX(MEKA.Sequence) + 1, 1) AS Sequence");
            stringBuilder.Append(" FROM M_ExpenseKindApplicationTypes MEKA");
            stringBuilder.Append(" WHERE MEKA.ExpenseKindYear = @ExpenseKindYear");
            stringBuilder.Append(" AND MEKA.ExpenseKindMonth = @ExpenseKindMonth");
            stringBuilder.Append(" AND MEKA.ExpenseKindRevision = @ExpenseKindRevision");
            stringBuilder.Append(" AND MEKA.ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            stringBuilder.Append(" AND MEKA.ExpenseKindCode = @ExpenseKindCode),");
            stringBuilder.Append(" @ApplicationTypeName,");
            stringBuilder.Append(" @Enabled,");
            stringBuilder.Append(" @UpdateUserCode,");
            stringBuilder.Append(" @UpdateTimestamp)");

            // Sequence is not among the bound values, so the stored number is always the one the
            // subquery computes.
            var listValue = new
            {
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                ExpenseKindCategoryCode = entity.ExpenseKindCategoryCode,
                ExpenseKindCode = entity.ExpenseKindCode,
                ApplicationTypeName = entity.ApplicationTypeName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            return Connection.Execute(stringBuilder.ToString(), listValue);
        }

        /// <summary>
        /// 物理削除します。
        /// </summary>
        public int Delete(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string expenseKindCode)
        {//Compositeキーに対する削除なのでdeleteが自然
            // Removes every Sequence of that expense kind, not a single name. Any names that are
            // kept must be inserted again, and their numbering restarts from 1.
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("DELETE FROM M_ExpenseKindApplicationTypes");
            stringBuilder.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            stringBuilder.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            stringBuilder.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            stringBuilder.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            stringBuilder.Append(" AND ExpenseKindCode = @ExpenseKindCode");

            var listValue = new {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
                ExpenseKindCode = expenseKindCode,
            };
            // Returns the number of deleted rows, which is 0 when the expense kind had no names.
            return Connection.Execute(stringBuilder.ToString(), listValue);
        }
    }
}
