/*
 * Holds the one expense rate aggregate reference, a year, month and revision, that unit price
 * kinds point to, in C_UnitPriceKindsToExpenseKindAggregates. Select reads every row and returns a
 * value only when exactly one exists, otherwise null. Insert writes a single row through the
 * constructor's Transaction. Insert removes nothing first, so a second stored row makes Select
 * return null.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Dapper;

using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao {
    public sealed class UnitPriceKindToExpenseKindAggregateDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceKindToExpenseKindAggregateDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceKindToExpenseKindAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 単価区分に紐づく経費率区分情報を取得します。
        /// </summary>
        /// <returns><see cref="UnitPriceKindToExpenseKindAggregateDBEntity"/></returns>
        public UnitPriceKindToExpenseKindAggregateDBEntity Select() {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" ExpenseKindAggregateYear,");
            query.Append(" ExpenseKindAggregateMonth,");
            query.Append(" ExpenseKindAggregateRevision");
            // Read without a filter, so uniqueness is judged over the whole table.
            query.Append(" FROM C_UnitPriceKindsToExpenseKindAggregates");

            var result = Connection.Query<UnitPriceKindToExpenseKindAggregateDBEntity>(query.ToString());

            // Null results both for an empty table and for two or more rows. The result is
            // buffered, so Count() does not query again.
            if(result.Count() != 1) {
                // 一意のレコードが取得できなかった場合
                return null;
            }

            // Only reached with exactly one row, which index 0 returns.
            return result.ElementAt(0);

        }

        /// <summary>
        /// 単価区分に紐づく経費率区分情報を挿入します。
        /// </summary>
        /// <param name="entity"><see cref="UnitPriceKindToExpenseKindAggregateDBEntity"/></param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>非同期処理で行った変更数の合計</returns>
        public Task<int> Insert(UnitPriceKindToExpenseKindAggregateDBEntity entity, CancellationToken cancellationToken) {
            StringBuilder query = new StringBuilder();
            // Positional VALUES: the three parameters must follow the table's column order.
            query.Append("INSERT INTO C_UnitPriceKindsToExpenseKindAggregates");
            query.Append(" VALUES");
            query.Append(" (@ExpenseKindAggregateYear,");
            query.Append(" @ExpenseKindAggregateMonth,");
            query.Append(" @ExpenseKindAggregateRevision)");

            // The task's result is the affected-row count, 1 when the row is written.
            return Connection.ExecuteAsync(query.ToString(), entity, Transaction, cancellationToken);
        }
    }
}
