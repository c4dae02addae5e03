/*
 * Writes rows of the common tables themselves, each with a code, number, title and display order,
 * into M_YardstickCommonTables in one bulk call; the class offers no read.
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
    /// <summary>
    /// 物件概要書面表テーブルDao
    /// </summary>
    public class YardstickCommonTableDao : BaseDao
    {
       /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public YardstickCommonTableDao(SQLiteConnection connection)
            : base(connection)
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public YardstickCommonTableDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {

        }

        /// <summary>
        /// INSERT(一括)
        /// </summary>
        /// <param name="entities">登録対象データリスト</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<YardstickCommonTableDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickCommonTables");
            // Positional VALUES, so the table's columns must run code, number, title, display
            // order in that order.
            sql.Append(" VALUES(");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableNumber,");
            sql.Append(" @CommonTableTitle,");
            sql.Append(" @DisplayOrder)");

            // The list, transaction and cancellation token go to ExecuteAsync together; the
            // returned Task carries the inserted count and has to complete before the transaction
            // is committed.
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
