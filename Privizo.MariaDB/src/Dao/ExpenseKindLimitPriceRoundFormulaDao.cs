/*
 * Keeps rounding formulas keyed by expense kind in M_ExpenseKindLimitPriceRoundFormulas and
 * provides Select, Insert and Delete over that table through Dapper. Select reads a whole
 * four-part scope at once. Insert writes a single row, and Delete removes the rows of one expense
 * kind code within the scope. SQL is built in a StringBuilder, with values bound from anonymous
 * objects whose property names match the placeholders.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao.Bases;

#pragma warning disable CS1591
namespace Privizo.MariaDB.Dao
{
    public class ExpenseKindLimitPriceRoundFormulaDao : BaseDao
    {
        public ExpenseKindLimitPriceRoundFormulaDao(MySqlConnection connection) : base(connection)
        {

        }
        /// <summary>
        /// Returns the RoundFormula rows of every expense kind in the scope, enabled or not, in no
        /// guaranteed order; callers match them to kinds by ExpenseKindCode. Returns an empty list
        /// when nothing matches.
        /// </summary>
        public List<ExpenseKindLimitPriceRoundFormulaDBEntity> Select(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("SELECT");
            sb.Append(" ExpenseKindYear,");
            sb.Append(" ExpenseKindMonth,");
            sb.Append(" ExpenseKindRevision,");
            sb.Append(" ExpenseKindCategoryCode,");
            sb.Append(" ExpenseKindCode,");
            sb.Append(" RoundFormula,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            // The trailing space here and the leading space of the next fragment produce two
            // spaces, which SQL treats as one separator.
            sb.Append(" FROM M_ExpenseKindLimitPriceRoundFormulas ");
            sb.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            var parameter = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
            };
            return Connection.Query<ExpenseKindLimitPriceRoundFormulaDBEntity>(sb.ToString(), parameter).ToList();
        }
        /// <summary>
        /// A positional insert with no column list, so the nine placeholders must follow the
        /// table's column order. Returns Dapper's affected-row count. If the row collides with a
        /// primary or unique key, the statement fails with an exception.
        /// </summary>
        public int Insert(ExpenseKindLimitPriceRoundFormulaDBEntity entity)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("INSERT INTO M_ExpenseKindLimitPriceRoundFormulas VALUES(");
            sb.Append(" @ExpenseKindYear,");
            sb.Append(" @ExpenseKindMonth,");
            sb.Append(" @ExpenseKindRevision,");
            sb.Append(" @ExpenseKindCategoryCode,");
            sb.Append(" @ExpenseKindCode,");
            sb.Append(" @RoundFormula,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            var parameter = new
            {
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                ExpenseKindCategoryCode = entity.ExpenseKindCategoryCode,
                ExpenseKindCode = entity.ExpenseKindCode,
                RoundFormula = entity.RoundFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            return Connection.Execute(sb.ToString(), parameter);
        }
        /// <summary>
        /// Deletes the formula rows of one expense kind in the scope and returns how many were
        /// removed, which is 0 if none existed.
        /// </summary>
        public int Delete(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string expenseKindCode)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("DELETE FROM M_ExpenseKindLimitPriceRoundFormulas");
            sb.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND ExpenseKindCode = @ExpenseKindCode");
            var parameter = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
                ExpenseKindCode = expenseKindCode
            };
            return Connection.Execute(sb.ToString(), parameter);
        }
    }
}
