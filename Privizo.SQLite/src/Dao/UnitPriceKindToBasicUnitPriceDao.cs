/*
 * Reads and bulk-inserts the links from unit price kinds to basic unit prices in
 * C_UnitPriceKindsToBasicUnitPrices. Each row names a basic unit price by year, month and revision
 * plus a category code, with a Priority. Select returns all rows sorted by that Priority without
 * using a transaction. Insert writes through the constructor's Transaction and reports how many
 * rows were added.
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
    public sealed class UnitPriceKindToBasicUnitPriceDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceKindToBasicUnitPriceDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceKindToBasicUnitPriceDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 単価区分に紐づく基本単価情報の一覧を取得します。
        /// </summary>
        /// <returns><see cref="UnitPriceKindToBasicUnitPriceDBEntity"/> のリスト</returns>
        public IEnumerable<UnitPriceKindToBasicUnitPriceDBEntity> Select() {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" BasicUnitPriceYear,");
            query.Append(" BasicUnitPriceMonth,");
            query.Append(" BasicUnitPriceRevision,");
            query.Append(" BasicUnitPriceCategoryCode,");
            query.Append(" Priority AS Priority");
            query.Append(" FROM C_UnitPriceKindsToBasicUnitPrices");
            // Ascending Priority: a row with Priority 1 comes before one with Priority 2, and rows
            // with equal Priority have no defined order.
            query.Append(" ORDER BY Priority");

            // An empty table gives an empty sequence, never null.
            return Connection.Query<UnitPriceKindToBasicUnitPriceDBEntity>(query.ToString());
        }

        /// <summary>
        /// 単価区分に紐づく基本単価情報を挿入します。
        /// </summary>
        /// <param name="entities"><see cref="IList{UnitPriceKindToBasicUnitPriceDBEntity}"/> のリスト</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>非同期処理で行った変更数の合計</returns>
        public Task<int> Insert(IList<UnitPriceKindToBasicUnitPriceDBEntity> entities, CancellationToken cancellationToken) {
            StringBuilder query = new StringBuilder();
            // No column list is given, so the five parameters fill the table's columns by
            // position, and their order here must match the table definition.
            query.Append("INSERT INTO C_UnitPriceKindsToBasicUnitPrices");
            query.Append(" VALUES");
            query.Append(" (@BasicUnitPriceYear,");
            query.Append(" @BasicUnitPriceMonth,");
            query.Append(" @BasicUnitPriceRevision,");
            query.Append(" @BasicUnitPriceCategoryCode,");
            query.Append(" @Priority)");

            // Each entity in the list supplies one row's values; the task's result totals the rows
            // written, and an empty list writes nothing.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
