/*
 * Stores the single machine loss reference that unit price kinds use, in
 * C_UnitPriceKindsToMachineLosses. The reference is a year, month, revision and category code.
 * Select returns it only when the table holds exactly one row, and null otherwise. Insert writes
 * one row through the constructor's Transaction without removing existing rows, so a second insert
 * makes Select return null.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Dapper;

using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;

namespace Privizo.SQLite.Dao {
    public sealed class UnitPriceKindToMachineLossDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceKindToMachineLossDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceKindToMachineLossDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 単価区分に紐づく機械損料区分情報を取得します。
        /// </summary>
        /// <returns><see cref="UnitPriceKindToMachineLossDBEntity"/></returns>
        public UnitPriceKindToMachineLossDBEntity Select() {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MachineLossYear,");
            query.Append(" MachineLossMonth,");
            query.Append(" MachineLossRevision,");
            query.Append(" MachineLossCategoryCode");
            // There is no WHERE clause, so every row counts toward the uniqueness check below.
            query.Append(" FROM C_UnitPriceKindsToMachineLosses");

            var result = Connection.Query<UnitPriceKindToMachineLossDBEntity>(query.ToString());

            // Zero rows and several rows both lead to null.
            if(result.Count() != 1) {
                // 一意の情報が取得できない場合は、nullを返却
                return null;
            }

            // With exactly one row present, FirstOrDefault returns that row and never the default
            // value.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// 単価区分に紐づく機械損料区分情報を挿入します。
        /// </summary>
        /// <param name="entity"><see cref="UnitPriceKindToMachineLossDBEntity"/></param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>非同期処理で行った変更数の合計</returns>
        public Task<int> Insert(UnitPriceKindToMachineLossDBEntity entity, CancellationToken cancellationToken) {
            StringBuilder query = new StringBuilder();
            // Values go into the table's four columns by position, in this order.
            query.Append("INSERT INTO C_UnitPriceKindsToMachineLosses");
            query.Append(" VALUES");
            query.Append(" (@MachineLossYear,");
            query.Append(" @MachineLossMonth,");
            query.Append(" @MachineLossRevision,");
            query.Append(" @MachineLossCategoryCode)");

            // The task's result is the affected-row count.
            return Connection.ExecuteAsync(query.ToString(), entity, Transaction, cancellationToken);
        }
    }
}
