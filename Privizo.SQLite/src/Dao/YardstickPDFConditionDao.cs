/*
 * Reads one row and bulk-inserts rows of M_YardstickPDFConditions, which record an update date per
 * yardstick code. Select returns a single entity or null. Insert writes a list through the
 * Transaction from the second constructor, so it can be committed together with the detail rows
 * kept by YardstickPDFConditionDetailDao.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 物差情報-PDF情報DAO
    /// </summary>
    public class YardstickPDFConditionDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickPDFConditionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランザクション</param>
        public YardstickPDFConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 選択コードを基に物差情報-PDF情報DBを取得します
        /// </summary>
        /// <param name="yardstickCode">物差情報.物差Code</param>
        /// <returns>物差情報-PDF情報</returns>
        public YardstickPDFConditionDBEntity Select(string yardstickCode)
        {
            // Only the code and UpdateDate are read, and they are mapped by column name onto the
            // entity.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" YardstickCode,");
            query.Append(" UpdateDate");
            query.Append(" FROM M_YardstickPDFConditions");
            // Exact match on the yardstick code. A null code binds as NULL and finds nothing, so
            // the method returns null.
            query.Append(" WHERE YardstickCode = @YardstickCode");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // FirstOrDefault gives null when no row matches. When several rows match, it keeps the
            // first one returned, and no ORDER BY decides which one that is.
            return Connection.Query<YardstickPDFConditionDBEntity>(query.ToString(), param).FirstOrDefault();
        }

        /// <summary>
        /// 物差情報-PDF情報DBを登録します
        /// </summary>
        /// <param name="entities">物差情報-PDF情報DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickPDFConditionDBEntity> entities, CancellationToken cancellationToken)
        {

            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickPDFConditions");
            // VALUES is positional, so the two placeholders must follow the table's column order.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @UpdateDate)");

            // Dapper runs one INSERT per entity and returns the total: for example 1 for a single
            // yardstick, and 0 for an empty list.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }

    }
}
