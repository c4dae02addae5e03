/*
 * Bulk-inserts the selectable values of conditions into M_ExpenseKindConditionSelectionValues on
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
    /// DAO for ExpenseKindConditionSelectionValue.
    /// </summary>
    public class ExpenseKindConditionSelectionValueDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindConditionSelectionValueDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entities"> Entities. </param>
        /// <param name="cancellationToken"> CancellationToken. </param>
        /// <returns> Number of rows processed. </returns>
        public Task<int> Insert(IList<ExpenseKindConditionSelectionValueDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            // Each row links one SelectionValue to a condition by ExpenseKindCode, ConditionCode
            // and Node. Every row stored for the same condition becomes a separate result row in
            // ExpenseKindDao.SelectCondition, which joins on those three columns. The positional
            // VALUES must follow the table's column order, and the task is returned for the caller
            // to await.
            sql.Append("INSERT INTO M_ExpenseKindConditionSelectionValues");
            sql.Append(" VALUES(");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @Node,");
            sql.Append(" @SelectionValue)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
