/*
 * Bulk-inserts rows of M_YardstickConditionInputValues, which hold per-node default-value,
 * placeholder and input-check formulas for a yardstick's condition. The class has no read method.
 * Insert runs on the inherited Connection inside the Transaction from the second constructor, if
 * one was given.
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
    /// 物差情報-条件情報-入力値情報DAO
    /// </summary>
    public class YardstickConditionInputValueDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickConditionInputValueDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランザクション</param>
        public YardstickConditionInputValueDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 物差情報-条件情報-入力値情報DBを登録します
        /// </summary>
        /// <param name="entities">物差情報-条件情報-入力値情報DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickConditionInputValueDBEntity> entities, CancellationToken cancellationToken) 
        {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickConditionInputValues");
            // The VALUES list is positional, with no column names. The six placeholders must match
            // the table's column order, and each one binds by name to the entity property of the
            // same name.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @ConditionCode,");
            query.Append(" @Node,");
            query.Append(" @DefaultInputValueFormula,");
            query.Append(" @PlaceHolderValueFormula,");
            query.Append(" @InputCheckFormula)");
            // Dapper repeats the command for every entity in the list and returns the summed row
            // count. For example, five input-value rows give 5, and an empty list inserts nothing
            // and gives 0.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }

    }
}
