/*
 * Reads and bulk-inserts the price tables linked to unit price kinds in
 * C_UnitPriceKindsToPriceTables. Each row ties a price table (year, month, revision and orderer
 * category code) to a price table standard (year, month and revision), with a DisplayOrder.
 * Select's sort keeps the rows of one standard together and orders them by DisplayOrder, so
 * callers can walk the result standard by standard. Insert writes a list of entities through the
 * constructor's Transaction.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Dapper;

using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao {
    public sealed class UnitPriceKindToPriceTableDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceKindToPriceTableDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceKindToPriceTableDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 単価区分に紐づく単価表情報の一覧を取得する。
        /// <para>表標準一覧の昇順、表一覧の昇順でソートされる。</para>
        /// </summary>
        /// <returns><see cref="UnitPriceKindToPriceTableDBEntity"/> のリスト</returns>
        public IEnumerable<UnitPriceKindToPriceTableDBEntity> Select() {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" PriceTableStandardYear,");
            query.Append(" PriceTableStandardMonth,");
            query.Append(" PriceTableStandardRevision,");
            query.Append(" PriceTableYear,");
            query.Append(" PriceTableMonth,");
            query.Append(" PriceTableRevision,");
            query.Append(" PriceTableOrdererCategoryCode,");
            query.Append(" DisplayOrder");
            query.Append(" FROM C_UnitPriceKindsToPriceTables");
            // The three standard columns come first, so all tables of one standard stay together.
            // For example, two rows of the same standard with DisplayOrder 2 and 1 come out as 1
            // then 2, after every row of a standard with a smaller year. The price table's own
            // year, month and revision are not used for sorting.
            query.Append(" ORDER BY PriceTableStandardYear, PriceTableStandardMonth, PriceTableStandardRevision, DisplayOrder");

            // An empty table gives an empty sequence.
            return Connection.Query<UnitPriceKindToPriceTableDBEntity>(query.ToString());
        }

        /// <summary>
        /// 単価区分に紐づく単価表情報を挿入する。
        /// </summary>
        /// <param name="entities"><see cref="IList{UnitPriceKindToPriceTableDBEntity}"/> のリスト</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>クエリの影響数</returns>
        public Task<int> Insert(IList<UnitPriceKindToPriceTableDBEntity> entities, CancellationToken cancellationToken) {
            StringBuilder query = new StringBuilder();
            // Eight positional values: the standard's year, month and revision, then the table's
            // year, month, revision, orderer category code and display order. They must match the
            // table's column order.
            query.Append("INSERT INTO C_UnitPriceKindsToPriceTables");
            query.Append(" VALUES");
            query.Append(" (@PriceTableStandardYear,");
            query.Append(" @PriceTableStandardMonth,");
            query.Append(" @PriceTableStandardRevision,");
            query.Append(" @PriceTableYear,");
            query.Append(" @PriceTableMonth,");
            query.Append(" @PriceTableRevision,");
            query.Append(" @PriceTableOrdererCategoryCode,");
            query.Append(" @DisplayOrder)");

            // Each entity becomes one row; DisplayOrder is stored as given, not computed, and the
            // task's result totals the rows written.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }

    }
}
