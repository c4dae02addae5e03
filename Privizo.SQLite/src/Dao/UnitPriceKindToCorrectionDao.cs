/*
 * Stores the single correction reference for unit price kinds, a year, month and revision, in
 * C_UnitPriceKindsToCorrections. Select reads the whole table and accepts the result only when the
 * table holds exactly one row. Insert adds one row through the constructor's Transaction. Insert
 * does not delete existing rows first, so once a second row is stored, Select returns null.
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
    /// <summary>
    /// 単価区分と修正単価のデータアクセスオブジェクト
    /// </summary>
    public sealed class UnitPriceKindToCorrectionDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceKindToCorrectionDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceKindToCorrectionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 単価区分に紐づく修正単価情報を取得します。
        /// <para>一意の情報が取得できない場合は <c>null</c></para>
        /// </summary>
        /// <returns><see cref="UnitPriceKindToCorrectionDBEntity"/></returns>
        public UnitPriceKindToCorrectionDBEntity Select() {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" CorrectionYear,");
            query.Append(" CorrectionMonth,");
            query.Append(" CorrectionRevision");
            // There is no WHERE clause, so the table is expected to hold one row in total.
            query.Append(" FROM C_UnitPriceKindsToCorrections");

            var result = Connection.Query<UnitPriceKindToCorrectionDBEntity>(query.ToString());

            // Zero rows and several rows both end here, e.g. an empty table, or two stored
            // revisions side by side.
            if(result.Count() != 1) {
                // 一意のレコードが取得できなかった場合
                return null;
            }

            // Exactly one row exists at this point, so index 0 is that row; the list is buffered,
            // so this does not query again.
            return result.ElementAt(0);
        }

        /// <summary>
        /// 単価区分に紐づく修正単価情報を挿入します。
        /// </summary>
        /// <param name="entity"><see cref="UnitPriceKindToCorrectionDBEntity"/></param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>非同期処理で行った変更数の合計</returns>
        public Task<int> Insert(UnitPriceKindToCorrectionDBEntity entity, CancellationToken cancellationToken) {
            StringBuilder query = new StringBuilder();
            // Values bind by column position, so the table must have exactly these three columns
            // in this order.
            query.Append("INSERT INTO C_UnitPriceKindsToCorrections");
            query.Append(" VALUES");
            query.Append(" (@CorrectionYear,");
            query.Append(" @CorrectionMonth,");
            query.Append(" @CorrectionRevision)");

            // The task's result is the affected-row count, 1 when the row is added.
            return Connection.ExecuteAsync(query.ToString(), entity, Transaction, cancellationToken);
        }
    }
}
