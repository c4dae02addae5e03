/*
 * Bulk-inserts the expense kind hierarchy tree into M_ExpenseKindHierarchies, using a transaction
 * that the caller opens and commits.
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
    /// DAO for ExpenseKindHierarchy.
    /// </summary>
    public class ExpenseKindHierarchyDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindHierarchyDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entities"> Entities. </param>
        /// <param name="cancellationToken"> CancellationToken. </param>
        /// <returns> Number of rows processed. </returns>
        public Task<int> Insert(IList<ExpenseKindHierarchyDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            // Each row carries its own Node and its ParentNode link.
            // ExpenseKindDao.SelectHierarchyOrder follows ParentNode recursively, so a parent that
            // points to one of its own descendants would keep that query from ending. The values
            // are positional and must follow the table's column order.
            sql.Append("INSERT INTO M_ExpenseKindHierarchies");
            sql.Append(" VALUES(");
            sql.Append(" @Node,");
            sql.Append(" @ParentNode,");
            sql.Append(" @ElementType,");
            sql.Append(" @CategoryCode,");
            sql.Append(" @CategoryName,");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @DisplayOrder)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
