/*
 * Stores the single stacking area reference, a year, month, revision and orderer category code, in
 * C_UnitPriceKindsToStackAreas. Select accepts the result only when the table holds exactly one
 * row and returns null otherwise. Insert adds one row through the constructor's Transaction and
 * removes nothing, so once a second row is stored, Select returns null.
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
    public sealed class UnitPriceKindToStackAreaDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceKindToStackAreaDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceKindToStackAreaDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 単価区分に紐づく仮置き場情報を取得します。
        /// <para>一意の情報が取得できない場合は <c>null</c></para>
        /// </summary>
        /// <returns><see cref="UnitPriceKindToStackAreaDBEntity"/></returns>
        public UnitPriceKindToStackAreaDBEntity Select() {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" StackAreaYear,");
            query.Append(" StackAreaMonth,");
            query.Append(" StackAreaRevision,");
            query.Append(" StackAreaOrdererCategoryCode");
            // Reads the whole table, so uniqueness is judged across all rows.
            query.Append(" FROM C_UnitPriceKindsToStackAreas");

            var result = Connection.Query<UnitPriceKindToStackAreaDBEntity>(query.ToString());

            // An empty table and a table with two or more rows both give null; Count() walks the
            // buffered list, not the database.
            if(result.Count() != 1) {
                // 一意のレコードが取得できなかった場合
                return null;
            }

            // Only a single row is possible here, and it is returned by index.
            return result.ElementAt(0);
        }

        /// <summary>
        /// 単価区分に紐づく仮置き場情報を挿入します。
        /// </summary>
        /// <param name="entity"><see cref="UnitPriceKindToStackAreaDBEntity"/></param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>非同期処理で行った変更数の合計</returns>
        public Task<int> Insert(UnitPriceKindToStackAreaDBEntity entity, CancellationToken cancellationToken) {
            StringBuilder query = new StringBuilder();
            // Parameters fill the table's four columns by position, in this order.
            query.Append("INSERT INTO C_UnitPriceKindsToStackAreas");
            query.Append(" VALUES");
            query.Append(" (@StackAreaYear,");
            query.Append(" @StackAreaMonth,");
            query.Append(" @StackAreaRevision,");
            query.Append(" @StackAreaOrdererCategoryCode)");
            
            // The task's result is the affected-row count, 1 when the row is written.
            return Connection.ExecuteAsync(query.ToString(), entity, Transaction, cancellationToken);
        }

    }
}
