/*
 * Bulk-inserts common table header rows into M_ExpenseKindCommonTables. Its only constructor takes
 * a transaction, so it runs inside a write transaction that the caller opens and commits.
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
    /// DAO for ExpenseKindCommonTable.
    /// </summary>
    public class ExpenseKindCommonTableDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindCommonTableDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entities"> Entities. </param>
        /// <param name="cancellationToken"> CancellationToken. </param>
        /// <returns> Number of rows processed. </returns>
        public Task<int> Insert(IList<ExpenseKindCommonTableDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            // The VALUES list is positional with no column list, so the four parameters must match
            // the table's columns in order and number. The task is returned unawaited, so the
            // caller must await it before committing.
            sql.Append("INSERT INTO M_ExpenseKindCommonTables");
            sql.Append(" VALUES(");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableNumber,");
            sql.Append(" @CommonTableTitle,");
            sql.Append(" @DisplayOrder)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
