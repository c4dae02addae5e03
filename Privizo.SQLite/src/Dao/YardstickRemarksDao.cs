/*
 * Reads and bulk-inserts rows of M_YardstickRemarks, which hold numbered remark lines for each
 * yardstick code. Select returns one yardstick's remarks in sequence order. Insert writes a list
 * through the Transaction from the second constructor, so the remarks can commit together with the
 * M_Yardsticks row they share a code with.
 */
using Dapper;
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
    /// 物差情報-備考情報DAO
    /// </summary>
    public class YardstickRemarksDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickRemarksDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランザクション</param>
        public YardstickRemarksDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 選択コードを基に物差情報-備考情報DBを取得します
        /// </summary>
        /// <param name="yardstickCode">物差情報.物差Code</param>
        /// <returns>物差情報-備考情報</returns>
        public IEnumerable<YardstickRemarksDBEntity> Select(string yardstickCode)
        {
            // The three columns are selected by name, and Dapper maps them onto the entity's
            // properties of the same names.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" YardstickCode,");
            query.Append(" YardstickRemarksSequence,");
            query.Append(" Remarks");
            query.Append(" FROM M_YardstickRemarks");
            query.Append(" WHERE YardstickCode = @YardstickCode");
            // Sorting by YardstickRemarksSequence returns remarks in their numbered order. For
            // example, sequences 2, 1, 3 come back as 1, 2, 3.
            query.Append(" ORDER BY YardstickRemarksSequence");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // An unknown or null code gives an empty sequence, not null.
            return Connection.Query<YardstickRemarksDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 物差情報-備考情報DBを登録します
        /// </summary>
        /// <param name="entities">物差情報-備考情報DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickRemarksDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickRemarks");
            // VALUES is positional, so the three placeholders must keep the table's column order.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @YardstickRemarksSequence,");
            query.Append(" @Remarks)");

            // One INSERT runs per entity, and the task yields the total row count. An empty list
            // writes nothing and gives 0.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
