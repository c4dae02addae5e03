/*
 * Reads and bulk-inserts the link table C_ExpenseKindsToExpenseKindAggregates, which ties each
 * expense kind code to one or more aggregate codes. Select returns every aggregate code linked to
 * a given expense kind, and Insert writes a batch of links using the BaseDao transaction.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    public class ExpenseKindToExpenseKindAggregateDao : BaseDao
    {
        public ExpenseKindToExpenseKindAggregateDao(SQLiteConnection connection) : base(connection)
        {
        }

        public ExpenseKindToExpenseKindAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 経費内訳に紐づく経費内訳集計を取得します
        /// </summary>
        /// <param name="expenseKindCode">経費内訳コード</param>
        /// <returns>経費内訳に紐づく経費内訳集計の一覧</returns>
        public IEnumerable<ExpenseKindToExpenseKindAggregateDBEntity> Select(string expenseKindCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" ExpenseKindCode,");
            sql.Append(" ExpenseKindAggregateCode");
            sql.Append(" FROM C_ExpenseKindsToExpenseKindAggregates");
            // There is no ORDER BY, so the links come back in whatever order SQLite returns them.
            sql.Append(" WHERE ExpenseKindCode = @ExpenseKindCode");

            var param = new
            {
                ExpenseKindCode = expenseKindCode
            };

            // The Dapper query result is returned as is, without ToArray; an expense kind with no
            // links yields an empty sequence.
            return Connection.Query<ExpenseKindToExpenseKindAggregateDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// 経費内訳に紐づく経費内訳集計を挿入します
        /// </summary>
        /// <param name="entities">経費内訳に紐づく経費内訳集計一覧</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>影響を受けた行数</returns>
        public Task<int> Insert(IList<ExpenseKindToExpenseKindAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            // The two parameters bind by position to the table's columns, expense kind code first
            // and aggregate code second.
            sql.Append("INSERT INTO C_ExpenseKindsToExpenseKindAggregates");
            sql.Append(" VALUES(");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @ExpenseKindAggregateCode)");

            // The statement runs once per entity, and the task yields the total number of rows
            // inserted.
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
