/*
 * Reads all common table cell rows and bulk-inserts new ones into M_ExpenseKindCommonTableCells
 * through Dapper. Select reads without a filter and needs only a connection. Insert writes a whole
 * list in one call on the Transaction supplied to the second constructor, and it returns the task
 * instead of waiting for the rows to be written.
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
    /// DAO for ExpenseKindCommonTableCell.
    /// </summary>
    public class ExpenseKindCommonTableCellDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        public ExpenseKindCommonTableCellDao(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindCommonTableCellDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Select.
        /// </summary>
        /// <returns> Entities. </returns>
        public IEnumerable<ExpenseKindCommonTableCellDBEntity> Select()
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" CommonTableCode,");
            sql.Append(" CommonTableCell,");
            sql.Append(" CommonTableCellType,");
            sql.Append(" CommonTableCellValue");
            sql.Append(" FROM M_ExpenseKindCommonTableCells");

            // With no WHERE or ORDER BY, the whole table is returned in SQLite's own order, so the
            // result grows with the table.
            return Connection.Query<ExpenseKindCommonTableCellDBEntity>(sql.ToString());
        }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entities"> Entities. </param>
        /// <param name="cancellationToken"> CancellationToken. </param>
        /// <returns> Number of rows processed. </returns>
        public Task<int> Insert(IList<ExpenseKindCommonTableCellDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            // The list is passed as the parameter object, so each entity supplies the values for
            // one row. The positional VALUES list must follow the table's column order, and
            // committing or rolling back the transaction is left to the caller.
            sql.Append("INSERT INTO M_ExpenseKindCommonTableCells");
            sql.Append(" VALUES(");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableCell,");
            sql.Append(" @CommonTableCellType,");
            sql.Append(" @CommonTableCellValue)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
