/*
 * Reads and bulk-inserts the PDF-matching regular-expression patterns of the expense aggregation
 * kinds, each numbered by a sequence and tied to an aggregation code. SelectList returns all
 * patterns with no filter, and Insert writes a batch within the constructor's transaction.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Threading;
    using System.Text;
    using System.Threading.Tasks;

    public class ExpenseKindAggregatePDFMatchingRegularExpressionDao : BaseDao
    {
        public ExpenseKindAggregatePDFMatchingRegularExpressionDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ExpenseKindAggregatePDFMatchingRegularExpressionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public IEnumerable<ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity> SelectList()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MEKAP.ExpenseKindAggregateRegexSequence AS ExpenseKindAggregateRegexSequence,");
            sb.Append(" MEKAP.ExpenseKindAggregateRegex AS ExpenseKindAggregateRegex,");
            sb.Append(" MEKAP.ExpenseKindAggregateCode AS ExpenseKindAggregateCode");
            sb.Append(" FROM M_ExpenseKindAggregatePDFMatchingRegularExpressions MEKAP");
            // No ORDER BY is applied, so callers wanting patterns in sequence order must sort by
            // ExpenseKindAggregateRegexSequence themselves.
            return this.Connection.Query<ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity>(sb.ToString());
        }

        public Task<int> Insert(
            IList<ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_ExpenseKindAggregatePDFMatchingRegularExpressions");
            sb.Append(" VALUES(");
            // This column order puts the sequence and pattern before the aggregation code, unlike
            // the other tables in this layer, and the table must match it.
            sb.Append(" @ExpenseKindAggregateRegexSequence,");
            sb.Append(" @ExpenseKindAggregateRegex,");
            sb.Append(" @ExpenseKindAggregateCode)");
            // The task yields one affected row per element; await it before the transaction
            // commits.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
