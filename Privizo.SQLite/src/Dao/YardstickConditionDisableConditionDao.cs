/*
 * Reads and bulk-inserts the disabled conditions of a yardstick, held in
 * M_YardstickConditionDisableConditions. Each row pairs a yardstick code and a sequence number
 * with a formula and the condition and condition item it refers to. Select returns one yardstick's
 * rows in sequence order; Insert writes a list under the constructor's transaction.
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
    /// 物件概要書面表条件無効条件テーブルDao
    /// </summary>
    public class YardstickConditionDisableConditionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public YardstickConditionDisableConditionDao(SQLiteConnection connection)
            : base(connection)
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public YardstickConditionDisableConditionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {

        }

        /// <summary>
        /// SELECT
        /// </summary>
        /// <param name="yardstickCode">物件概要書面表コード</param>
        /// <returns>検索結果</returns>
        public IEnumerable<YardstickConditionDisableConditionDBEntity> Select(string yardstickCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MYCDC.YardstickCode,");
            sql.Append(" MYCDC.DisableConditionSequence,");
            sql.Append(" MYCDC.DisableConditionFormula,");
            sql.Append(" MYCDC.DisableConditionCode,");
            sql.Append(" MYCDC.DisableConditionItemCode");
            sql.Append(" FROM M_YardstickConditionDisableConditions MYCDC");
            // Filters to one yardstick code; an unknown code returns an empty sequence.
            sql.Append(" WHERE MYCDC.YardstickCode = @YardstickCode");
            // Ascending by sequence, so rows come back as their sequence numbers run, e.g. 1, 2,
            // 3, whatever the insert order was.
            sql.Append(" ORDER BY MYCDC.DisableConditionSequence");
            var param = new
            {
                YardstickCode = yardstickCode,
            };
            return Connection.Query<YardstickConditionDisableConditionDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// INSERT(一括)
        /// </summary>
        /// <param name="entities">登録対象データリスト</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<YardstickConditionDisableConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickConditionDisableConditions");
            // Positional VALUES, so the table's columns must be yardstick code, sequence, formula,
            // condition code, condition item code in that order.
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @DisableConditionSequence,");
            sql.Append(" @DisableConditionFormula,");
            sql.Append(" @DisableConditionCode,");
            sql.Append(" @DisableConditionItemCode)");

            // Returns the Task of the inserted count; the transaction and token are passed with
            // the list.
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
