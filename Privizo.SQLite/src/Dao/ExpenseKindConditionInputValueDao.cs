/*
 * Bulk-inserts the input-value formulas of conditions into M_ExpenseKindConditionInputValues on
 * the caller's transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// DAO for ExpenseKindConditionInputValue.
    /// </summary>
    public class ExpenseKindConditionInputValueDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindConditionInputValueDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entities"> Entities. </param>
        /// <param name="cancellationToken"> CancellationToken. </param>
        /// <returns> Number of rows processed. </returns>
        public Task<int> Insert(IList<ExpenseKindConditionInputValueDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            // Rows are tied to a condition by ExpenseKindCode, ConditionCode and Node, the same
            // three columns that ExpenseKindDao.SelectCondition joins on, so a row whose three
            // values match no condition is never read back there. The values are positional and
            // must follow the table's column order, and the returned task must be awaited before
            // the transaction is committed.
            sql.Append("INSERT INTO M_ExpenseKindConditionInputValues");
            sql.Append(" VALUES(");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @Node,");
            sql.Append(" @DefaultInputValueFormula,");
            sql.Append(" @PlaceHolderValueFormula,");
            sql.Append(" @InputCheckFormula)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
