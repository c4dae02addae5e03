/*
 * Reads and bulk-inserts the expense aggregation kinds, each with a code, name, remarks, display
 * order and type. SelectList returns them sorted for display, and Insert writes a batch through
 * the transaction passed to the constructor.
 */
namespace Privizo.SQLite.Dao
{
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using Dapper;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Threading;
    using System.Text;
    using System.Threading.Tasks;

    public class ExpenseKindAggregateDao : BaseDao
    {
        public ExpenseKindAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public ExpenseKindAggregateDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public IEnumerable<ExpenseKindAggregateDBEntity> SelectList()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sb.Append(" MEKA.ExpenseKindAggregateName AS ExpenseKindAggregateName,");
            sb.Append(" MEKA.Remarks AS Remarks,");
            sb.Append(" MEKA.DisplayOrder AS DisplayOrder,");
            sb.Append(" MEKA.ExpenseKindAggregateType AS ExpenseKindAggregateType");
            sb.Append(" FROM M_ExpenseKindAggregates MEKA");
            // Kinds come back ascending by DisplayOrder, and kinds with equal order have no fixed
            // relative position.
            sb.Append(" ORDER BY MEKA.DisplayOrder");
            return this.Connection.Query<ExpenseKindAggregateDBEntity>(sb.ToString());
        }

        public Task<int> Insert(
            IList<ExpenseKindAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_ExpenseKindAggregates");
            sb.Append(" VALUES(");
            // The parameter order must match the table's five columns, since VALUES lists no
            // column names.
            sb.Append(" @ExpenseKindAggregateCode,");
            sb.Append(" @ExpenseKindAggregateName,");
            sb.Append(" @Remarks,");
            sb.Append(" @DisplayOrder,");
            sb.Append(" @ExpenseKindAggregateType)");
            // Each list element produces one INSERT. The task's result is the total inserted, and
            // an empty list gives 0 without running a statement.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
