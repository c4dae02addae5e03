/*
 * Reads and writes the M_Units table. Select returns every unit row ordered by DisplayOrder, and
 * Insert adds a batch of rows asynchronously. Both members use the Connection and Transaction
 * inherited from BaseDao. Only Insert passes the Transaction, so build the DAO with the
 * transactional constructor when the inserted rows must commit or roll back together with the
 * caller's other writes.
 */
using System;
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
    /// <summary>
    /// Connection and Transaction used below come from BaseDao, filled in by whichever constructor
    /// was called.
    /// </summary>
    public class UnitDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        #region Dapper系のメソッド

        /// <summary>
        /// 指定条件に基づき、<see cref="UnitDBEntity"/>の一覧情報を取得する。
        /// </summary>
        /// <returns><see cref="IEnumerable{UnitDBEntity}"/></returns>
        public IEnumerable<UnitDBEntity> Select() {
            // All columns are read and mapped to UnitDBEntity by name, and ascending DisplayOrder
            // gives the order in which units are listed.
            var query = @"
                SELECT * 
                FROM M_Units
                ORDER BY DisplayOrder
            ";

            // Dapper buffers the rows by default, so the query runs here and not when the caller
            // enumerates; no transaction is passed to this read.
            return Connection.Query<UnitDBEntity>(query);
        }

        /// <summary>
        /// 指定の<see cref="UnitDBEntity"/>のリストをテーブルに挿入する。
        /// </summary>
        /// <param name="entities"><see cref="IList{UnitDBEntity}"/></param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns><see cref="Task{Int32}"/>：クエリのヒット数</returns>
        public Task<int> Insert(IList<UnitDBEntity> entities, CancellationToken cancellationToken) {
            var query = new StringBuilder();
            // No column list is given, so @Unit and @DisplayOrder bind to the table's columns by
            // position; the table must have exactly these two columns in this order.
            query.Append("INSERT INTO M_Units");
            query.Append(" VALUES ");
            query.Append("(@Unit,");
            query.Append(" @DisplayOrder)");
            
            // The whole list is the parameter object, so each entity fills @Unit and @DisplayOrder
            // for one row, and the result totals the rows written, e.g. 3 for a list of three
            // entities.
            return Connection.ExecuteAsync(query.ToString(),
                                                              entities,
                                                              Transaction,
                                                              cancellationToken);
        }

        #endregion
    }
}
