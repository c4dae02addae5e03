/*
 * Reads and bulk-inserts the expense rate kinds linked to unit price kinds in
 * C_UnitPriceKindsToExpenseKinds. Each row gives a year, month, revision and category code, with
 * an IsDefault flag. Select returns all rows, unfiltered and unsorted. Insert writes a list of
 * entities through the constructor's Transaction.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Dapper;

using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;

namespace Privizo.SQLite.Dao {
    public sealed class UnitPriceKindToExpenseKindDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceKindToExpenseKindDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceKindToExpenseKindDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 単価区分に紐づく経費率区分情報の一覧を取得します。
        /// </summary>
        /// <returns><see cref="UnitPriceKindToExpenseKindDBEntity"/></returns>
        public IEnumerable<UnitPriceKindToExpenseKindDBEntity> Select() {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            // SELECT * maps columns to properties by name: columns without a matching property are
            // skipped, and properties without a column keep their default values.
            query.Append(" *");
            // There is no ORDER BY, so rows come in whatever order SQLite returns; callers that
            // need an order must sort the result themselves.
            query.Append(" FROM C_UnitPriceKindsToExpenseKinds");

            return Connection.Query<UnitPriceKindToExpenseKindDBEntity>(query.ToString());
        }

        /// <summary>
        /// 単価区分に紐づく経費率区分情報を挿入します。
        /// </summary>
        /// <param name="entities"><see cref="UnitPriceKindToExpenseKindDBEntity"/> のリスト</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>非同期処理で行った変更数の合計</returns>
        public Task<int> Insert(IList<UnitPriceKindToExpenseKindDBEntity> entities, CancellationToken cancellationToken) {
            StringBuilder query = new StringBuilder();
            // Five positional values: the table must have exactly these columns in this order,
            // with the IsDefault flag last.
            query.Append("INSERT INTO C_UnitPriceKindsToExpenseKinds");
            query.Append(" VALUES(");
            query.Append(" @ExpenseKindYear,");
            query.Append(" @ExpenseKindMonth,");
            query.Append(" @ExpenseKindRevision,");
            query.Append(" @ExpenseKindCategoryCode,");
            query.Append(" @IsDefault)");

            // Each list entry becomes one row; the task's result totals the rows written, e.g. 4
            // for four entries.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }

    }
}
