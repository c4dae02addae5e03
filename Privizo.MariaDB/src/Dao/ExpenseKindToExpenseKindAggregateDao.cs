/*
 * Reads, inserts and deletes rows of C_ExpenseKindsToExpenseKindAggregates, each linking an
 * expense kind code to an aggregate code within one year, month, revision and category. Each
 * method builds parameterized SQL text and runs it through Dapper on the connection held by the
 * base class, with no transaction passed. Select lists every link of a category, Insert adds one
 * link exactly as given, and Delete removes all links of one kind code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    public sealed class ExpenseKindToExpenseKindAggregateDao : BaseDao
    {
        public ExpenseKindToExpenseKindAggregateDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Returns every link of one category for one year, month and revision, or an empty list
        /// when there are none. There is no ORDER BY, so row order is whatever the database
        /// returns. The unaliased column names must equal the entity's property names for Dapper to
        /// fill them.
        /// </summary>
        public List<ExpenseKindToExpenseKindAggregateDBEntity> Select(
            string expenseKindYear,
            string expenseKindMonth,
            short expenseKindRevision,
            string expenseKindCategoryCode)
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.Append(" ExpenseKindYear,");
            builder.Append(" ExpenseKindMonth,");
            builder.Append(" ExpenseKindRevision,");
            builder.Append(" ExpenseKindCategoryCode,");
            builder.Append(" ExpenseKindCode,");
            builder.Append(" ExpenseKindAggregateCode");
            builder.Append(" FROM C_ExpenseKindsToExpenseKindAggregates");
            builder.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            builder.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            builder.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            builder.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");

            var para = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
            };

            return Connection.Query<ExpenseKindToExpenseKindAggregateDBEntity>(builder.ToString(), para).ToList();
        }

        /// <summary>
        /// Inserts one link with no column list, so the six values must follow the table's column
        /// order. Every value is copied from the entity and nothing is computed in SQL. Returns the
        /// affected row count; a rejected insert surfaces as an exception from the driver rather
        /// than as 0.
        /// </summary>
        public int Insert(ExpenseKindToExpenseKindAggregateDBEntity dbEntity)
        {
            var builder = new StringBuilder();

            builder.Append("INSERT INTO C_ExpenseKindsToExpenseKindAggregates");
            builder.Append(" VALUES");
            builder.Append(" (");
            builder.Append(" @ExpenseKindYear,");
            builder.Append(" @ExpenseKindMonth,");
            builder.Append(" @ExpenseKindRevision,");
            builder.Append(" @ExpenseKindCategoryCode,");
            builder.Append(" @ExpenseKindCode,");
            builder.Append(" @ExpenseKindAggregateCode");
            builder.Append(" )");

            var para = new
            {
                ExpenseKindYear = dbEntity.ExpenseKindYear,
                ExpenseKindMonth = dbEntity.ExpenseKindMonth,
                ExpenseKindRevision = dbEntity.ExpenseKindRevision,
                ExpenseKindCategoryCode = dbEntity.ExpenseKindCategoryCode,
                ExpenseKindCode = dbEntity.ExpenseKindCode,
                ExpenseKindAggregateCode = dbEntity.ExpenseKindAggregateCode,
            };

            return Connection.Execute(builder.ToString(), para);
        }

        /// <summary>
        /// Removes every aggregate link of one expense kind code, so a kind linked to several
        /// aggregate codes loses all of them. Returns the count removed.
        /// </summary>
        public int Delete(
            string expenseKindYear,
            string expenseKindMonth,
            short expenseKindRevision,
            string expenseKindCategoryCode,
            string expenseKindCode)
        {
            var builder = new StringBuilder();

            builder.Append("DELETE FROM C_ExpenseKindsToExpenseKindAggregates");
            builder.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            builder.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            builder.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            builder.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            builder.Append(" AND ExpenseKindCode = @ExpenseKindCode");

            var para = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
                ExpenseKindCode = expenseKindCode,
            };

            return Connection.Execute(builder.ToString(), para);
        }
    }
}
