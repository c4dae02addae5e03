/*
 * Reads, adds and deletes the regular-expression rows of
 * M_ExpenseKindAggregatePDFMatchingRegularExpressions, where each set of rows is keyed by year,
 * month and revision. Every method builds its SQL in a StringBuilder and runs it through Dapper on
 * the connection kept by BaseDao. Values are bound from anonymous objects, so no input is pasted
 * into the SQL text. There is no update method, so a set is changed by calling Delete for its key
 * and then Insert once per row.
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
    public class ExpenseKindAggregatePDFMatchingRegularExpressionDao : BaseDao
    {
        /// <summary>
        /// The Connection that every method uses comes from the base class. Nothing here opens a
        /// transaction, so a caller that needs Delete and the following Inserts to succeed or fail
        /// together must wrap them itself.
        /// </summary>
        public ExpenseKindAggregatePDFMatchingRegularExpressionDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// Matches on all three key parts and does not filter on Enabled, so disabled patterns are
        /// returned too. The list is empty when nothing matches.
        /// </summary>
        public List<ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity> Select(string expenseKindAggregateYear, string expenseKindAggregateMonth, short expenseKindAggregateRevision)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("SELECT");
            stringBuilder.Append(" MEKAP.ExpenseKindAggregateYear AS ExpenseKindAggregateYear,");
            stringBuilder.Append(" MEKAP.ExpenseKindAggregateMonth AS ExpenseKindAggregateMonth,");
            stringBuilder.Append(" MEKAP.ExpenseKindAggregateRevision AS ExpenseKindAggregateRevision,");
            stringBuilder.Append(" MEKAP.ExpenseKindAggregateRegexSequence AS ExpenseKindAggregateRegexSequence,");
            stringBuilder.Append(" MEKAP.ExpenseKindAggregateRegex AS ExpenseKindAggregateRegex,");
            stringBuilder.Append(" MEKAP.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            stringBuilder.Append(" MEKAP.Enabled AS Enabled,");
            stringBuilder.Append(" MEKAP.UpdateUserCode AS UpdateUserCode,");
            stringBuilder.Append(" MEKAP.UpdateTimestamp AS UpdateTimestamp");

            stringBuilder.Append(" FROM M_ExpenseKindAggregatePDFMatchingRegularExpressions MEKAP");

            stringBuilder.Append(" WHERE MEKAP.ExpenseKindAggregateYear = @ExpenseKindAggregateYear ");
            stringBuilder.Append(" AND MEKAP.ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth ");
            stringBuilder.Append(" AND MEKAP.ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision ");

            // Callers receive the patterns in ascending ExpenseKindAggregateRegexSequence, which
            // gives a stable order in which to try them.
            stringBuilder.Append(" ORDER BY MEKAP.ExpenseKindAggregateRegexSequence");

            // Dapper binds these properties to the @ names in the SQL by name, so renaming a
            // property without renaming its placeholder leaves that parameter unbound.
            var listValue = new {
                ExpenseKindAggregateYear = expenseKindAggregateYear,
                ExpenseKindAggregateMonth = expenseKindAggregateMonth,
                ExpenseKindAggregateRevision = expenseKindAggregateRevision
            };

            var results = Connection.Query<ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity>(sql: stringBuilder.ToString(), param: listValue);

            return results.ToList();
        }

        public int Insert(ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity entity)
        {
            var stringBuilder = new StringBuilder();

            // A VALUES list with no column list fills the columns by position, so these nine
            // placeholders must stay in the table's column order; adding or reordering a column
            // breaks this insert.
            stringBuilder.Append("INSERT INTO M_ExpenseKindAggregatePDFMatchingRegularExpressions");
            stringBuilder.Append(" VALUES(");
            stringBuilder.Append(" @ExpenseKindAggregateYear,");
            stringBuilder.Append(" @ExpenseKindAggregateMonth,");
            stringBuilder.Append(" @ExpenseKindAggregateRevision,");
            stringBuilder.Append(" @ExpenseKindAggregateRegexSequence,");
            stringBuilder.Append(" @ExpenseKindAggregateRegex,");
            stringBuilder.Append(" @ExpenseKindAggregateCode,");
            stringBuilder.Append(" @Enabled,");
            stringBuilder.Append(" @UpdateUserCode,");
            stringBuilder.Append(" @UpdateTimestamp) ");

            // Returns the affected-row count, which is 1 for a stored row. A row the server
            // rejects surfaces as an exception from the connector, not as 0.
            return Connection.Execute(stringBuilder.ToString(), new
            {
                ExpenseKindAggregateYear = entity.ExpenseKindAggregateYear,
                ExpenseKindAggregateMonth = entity.ExpenseKindAggregateMonth,
                ExpenseKindAggregateRevision = entity.ExpenseKindAggregateRevision,
                ExpenseKindAggregateRegexSequence = entity.ExpenseKindAggregateRegexSequence,
                ExpenseKindAggregateRegex = entity.ExpenseKindAggregateRegex,
                ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            });
        }

        /// <summary>
        /// Removes every pattern of the year, month and revision, whether enabled or not, and
        /// returns how many rows went; the result is 0 when the set was already empty.
        /// </summary>
        public int Delete(string expenseKindAggregateYear, string expenseKindAggregateMonth, short expenseKindAggregateRevision)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("DELETE FROM M_ExpenseKindAggregatePDFMatchingRegularExpressions");
            stringBuilder.Append(" WHERE ExpenseKindAggregateYear = @ExpenseKindAggregateYear");
            stringBuilder.Append(" AND ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            stringBuilder.Append(" AND ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");

            return Connection.Execute(stringBuilder.ToString(), new
            {
                ExpenseKindAggregateYear = expenseKindAggregateYear,
                ExpenseKindAggregateMonth = expenseKindAggregateMonth,
                ExpenseKindAggregateRevision = expenseKindAggregateRevision,
            });
        }
    }
}
