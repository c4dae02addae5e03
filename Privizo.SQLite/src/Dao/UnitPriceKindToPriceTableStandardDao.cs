/*
 * Reads and bulk-inserts the price table standards available to unit price kinds in
 * C_UnitPriceKindsToPriceTableStandards. Each row is a year, month and revision with an IsDefault
 * flag. Select orders them by year, month and revision, the same sort that
 * C_UnitPriceKindsToPriceTables uses for its standard columns, so both results run through the
 * standards in the same order. Insert writes a list of entities through the constructor's
 * Transaction.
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
    public sealed class UnitPriceKindToPriceTableStandardDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceKindToPriceTableStandardDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceKindToPriceTableStandardDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 単価区分に紐づく単価表標準情報の一覧を取得します。
        /// </summary>
        /// <returns><see cref="UnitPriceKindToPriceTableStandardDBEntity"/> のリスト</returns>
        public IEnumerable<UnitPriceKindToPriceTableStandardDBEntity> Select() {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            // SELECT * maps columns by name, and columns without a matching property are skipped.
            query.Append(" *");
            query.Append(" FROM C_UnitPriceKindsToPriceTableStandards");
            // Ascending year, then month, then revision: the oldest standard comes first, and
            // within one month the latest revision comes last.
            query.Append(" ORDER BY PriceTableStandardYear, PriceTableStandardMonth, PriceTableStandardRevision");

            return Connection.Query<UnitPriceKindToPriceTableStandardDBEntity>(query.ToString());
        }

        /// <summary>
        /// 単価表標準情報を挿入し、変更数を返却します。
        /// </summary>
        /// <param name="entities"><see cref="UnitPriceKindToPriceTableStandardDBEntity"/> のリスト</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>非同期処理で行った変更数の合計</returns>
        public Task<int> Insert(IList<UnitPriceKindToPriceTableStandardDBEntity> entities, CancellationToken cancellationToken) {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO C_UnitPriceKindsToPriceTableStandards");
            // Four positional values that must follow the table's column order, with IsDefault
            // last.
            query.Append(" VALUES(");
            query.Append(" @PriceTableStandardYear,");
            query.Append(" @PriceTableStandardMonth,");
            query.Append(" @PriceTableStandardRevision,");
            query.Append(" @IsDefault)");

            // Each entity becomes one row with its IsDefault stored as given; the task's result
            // totals the rows written.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
