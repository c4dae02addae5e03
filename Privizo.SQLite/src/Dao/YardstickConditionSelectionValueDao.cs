/*
 * Bulk-inserts rows of M_YardstickConditionSelectionValues, which give each condition node of a
 * yardstick a selection value. There is no read method. Insert runs on the inherited Connection
 * and uses the Transaction from the second constructor when one was supplied.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 物差情報-条件情報-選択肢情報DAO
    /// </summary>
    public class YardstickConditionSelectionValueDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickConditionSelectionValueDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランザクション</param>
        public YardstickConditionSelectionValueDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 物差情報-条件情報-選択肢情報DBを登録します
        /// </summary>
        /// <param name="entities">物差情報-条件情報-選択肢情報DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickConditionSelectionValueDBEntity> entities, CancellationToken cancellationToken) 
        {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickConditionSelectionValues");
            // The VALUES list is positional, so the four placeholders must match the table's
            // column order. Each placeholder binds to the entity property of the same name.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @ConditionCode,");
            query.Append(" @Node,");
            query.Append(" @SelectionValue)");

            // Dapper executes the INSERT once per entity and sums the affected rows. For example,
            // a condition with three choices gives 3, and an empty list gives 0 with no command
            // run.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }

    }
}
