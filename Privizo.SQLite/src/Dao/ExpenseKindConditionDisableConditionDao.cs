/*
 * Bulk-inserts the disable-condition rows of expense kinds into
 * M_ExpenseKindConditionDisableConditions, using a transaction that the caller provides and
 * commits.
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
    /// DAO for ExpenseKindConditionDisableCondition.
    /// </summary>
    public class ExpenseKindConditionDisableConditionDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindConditionDisableConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entities"> Entities. </param>
        /// <param name="cancellationToken"> CancellationToken. </param>
        /// <returns> Number of rows processed. </returns>
        public Task<int> Insert(IList<ExpenseKindConditionDisableConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            // Each entity becomes one row in the table's column order, since no column list is
            // named: the expense kind code, its DisableConditionSequence, the formula, and then
            // the condition and item codes it refers to. ExpenseKindDao.SelectDisableCondition
            // reads these rows back ordered by DisableConditionSequence, so that value sets the
            // order callers see.
            sql.Append("INSERT INTO M_ExpenseKindConditionDisableConditions");
            sql.Append(" VALUES(");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @DisableConditionSequence,");
            sql.Append(" @DisableConditionFormula,");
            sql.Append(" @DisableConditionCode,");
            sql.Append(" @DisableConditionItemCode)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
