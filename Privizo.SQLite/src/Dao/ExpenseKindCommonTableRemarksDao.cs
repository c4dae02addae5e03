/*
 * Bulk-inserts the numbered remark lines of common tables into M_ExpenseKindCommonTableRemarks,
 * using the transaction its only constructor receives from the caller.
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
    /// DAO for ExpenseKindCommonTableRemarks.
    /// </summary>
    public class ExpenseKindCommonTableRemarksDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindCommonTableRemarksDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entities"> Entities. </param>
        /// <param name="cancellationToken"> CancellationToken. </param>
        /// <returns> Number of rows processed. </returns>
        public Task<int> Insert(IList<ExpenseKindCommonTableRemarksDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            // Each entity gives one row of CommonTableCode, CommonTableRemarksSequence and
            // Remarks, in the table's column order because no column list is named. The task is
            // returned unawaited, so the caller awaits it inside the transaction and then decides
            // whether to commit.
            sql.Append("INSERT INTO M_ExpenseKindCommonTableRemarks");
            sql.Append(" VALUES(");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableRemarksSequence,");
            sql.Append(" @Remarks)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
