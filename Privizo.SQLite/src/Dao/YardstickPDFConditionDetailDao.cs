/*
 * Reads and bulk-inserts rows of M_YardstickPDFConditionDetails. Each row ties a yardstick's
 * condition code and condition item code to a title regex at a given condition sequence. Select
 * returns the rows for one yardstick, sorted by that sequence. Insert writes a list through the
 * Transaction from the second constructor, so it can commit together with the
 * M_YardstickPDFConditions row for the same code.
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
    /// 物差情報-PDF情報詳細DAO
    /// </summary>
    public class YardstickPDFConditionDetailDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickPDFConditionDetailDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランザクション</param>
        public YardstickPDFConditionDetailDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 選択コードを基に物差情報-PDF情報詳細DBを取得します
        /// </summary>
        /// <param name="yardstickCode">物差情報.物差Code</param>
        /// <returns>物差情報-PDF情報詳細</returns>
        public IEnumerable<YardstickPDFConditionDetailDBEntity> Select(string yardstickCode)
        {

            // Five columns are selected by name, and each one maps onto the entity property of the
            // same name.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" YardstickCode,");
            query.Append(" ConditionSequence,");
            query.Append(" ConditionCode,");
            query.Append(" ConditionItemCode,");
            query.Append(" ConditionTitleRegex");
            query.Append(" FROM M_YardstickPDFConditionDetails");
            query.Append(" WHERE YardstickCode = @YardstickCode");
            // Sorting by ConditionSequence keeps the result order the same across calls. Rows with
            // equal sequence numbers have no defined order among themselves.
            query.Append(" ORDER BY ConditionSequence");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // An unknown or null code gives an empty sequence. ConditionTitleRegex is returned as
            // stored text and is not compiled or checked here.
            return Connection.Query<YardstickPDFConditionDetailDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 物差情報-PDF情報詳細DBを登録します
        /// </summary>
        /// <param name="entities">物差情報-PDF情報詳細DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickPDFConditionDetailDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickPDFConditionDetails");
            // The VALUES list is positional, so the five placeholders must match the table's
            // column order. Each placeholder binds by name to an entity property.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @ConditionSequence,");
            query.Append(" @ConditionCode,");
            query.Append(" @ConditionItemCode,");
            query.Append(" @ConditionTitleRegex)");

            // Dapper executes the INSERT for each entity and sums the affected rows: for example 3
            // for three detail rows, and 0 for an empty list.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }

    }
}
