/*
 * Reads and bulk-inserts M_Yardsticks rows, keyed by the YardstickCode that the condition,
 * correction, remarks and PDF tables also carry. SetSelectAllSQL writes a shared fourteen-column
 * SELECT into the caller's StringBuilder. Each lookup then appends its own WHERE clause, so every
 * read returns the same shape. Select demands exactly one match per code, while the display-code
 * and name lookups may return several rows. Insert writes a list through the Transaction from the
 * second constructor.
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
    /// 物差情報DAO
    /// </summary>
    public class YardstickDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランザクション</param>
        public YardstickDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 物差情報DBSelectのSQL文を設定
        /// </summary>
        /// <param name="query">SQL文</param>
        private void SetSelectAllSQL(StringBuilder query)
        {
            // The method appends no WHERE clause and no trailing space. Callers add clauses that
            // begin with a space, and the builder must be empty when it is passed in, or the
            // SELECT would follow other text.
            query.Append("SELECT");
            query.Append(" YardstickCode,");
            query.Append(" YardstickDisplayCode,");
            query.Append(" YardstickName,");
            query.Append(" YardstickNameKana,");
            query.Append(" YardstickNameAlias,");
            query.Append(" YardstickStandardName,");
            query.Append(" PriceTableType,");
            query.Append(" UnitFormula,");
            query.Append(" UnitPriceRoundFormula,");
            query.Append(" Document,");
            query.Append(" UpdateDate,");
            query.Append(" StatementYearMonth,");
            query.Append(" Remarks,");
            query.Append(" DisplayOrder");
            query.Append(" FROM M_Yardsticks");
        }

        /// <summary>
        /// 物差情報.物差コードを基に物差情報DBを取得します
        /// </summary>
        /// <param name="yardstickCode">物差情報.物差コード</param>
        /// <returns>物差情報</returns>
        public YardstickDBEntity Select(string yardstickCode)
        {
            StringBuilder query = new StringBuilder();
            SetSelectAllSQL(query);
            // The leading space keeps the clause from running into the table name appended by
            // SetSelectAllSQL.
            query.Append(" WHERE YardstickCode = @YardstickCode");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // ToList loads every matching row into memory so the count can be checked below.
            var list = Connection.Query<YardstickDBEntity>(query.ToString(), param).ToList();
            // Exactly one row is required. Zero matches and duplicates both return null: for
            // example, two rows sharing a code give null, the same result as a missing code, so
            // callers cannot tell the two cases apart.
            if (list.Count != 1)
            {
                return null;
            }
            // At this point the list holds a single element, which is the matched yardstick.
            return list.ElementAt(0);
        }

        /// <summary>
        /// 物差情報.物差表示コードを基に物差情報DBを取得します
        /// </summary>
        /// <param name="displayCode">物差表示コード</param>
        /// <returns>物差情報</returns>
        public IEnumerable<YardstickDBEntity> SelectFromDisplayCode(string displayCode)
        {
            StringBuilder query = new StringBuilder();
            SetSelectAllSQL(query);
            // Display codes are compared exactly and are not assumed to be unique, so every row
            // with this display code is returned.
            query.Append(" WHERE YardstickDisplayCode = @YardstickDisplayCode");

            var param = new
            {
                YardstickDisplayCode = displayCode
            };

            // An unmatched display code gives an empty sequence rather than null.
            return Connection.Query<YardstickDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 物差情報.物差名称を基に物差情報DBを取得します
        /// </summary>
        /// <param name="name">物差名称</param>
        /// <returns>物差情報</returns>
        public IEnumerable<YardstickDBEntity> SelectFromName(string name)
        {
            StringBuilder query = new StringBuilder();
            SetSelectAllSQL(query);
            // Only an exact, whole-name match is found. No partial or kana matching happens here.
            query.Append(" WHERE YardstickName = @YardstickName");

            var param = new
            {
                YardstickName = name
            };

            // Several yardsticks may share a name, and all of them are returned, in no fixed
            // order.
            return Connection.Query<YardstickDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 物差情報DBを全て取得します
        /// </summary>
        /// <returns>物差情報</returns>
        public IEnumerable<YardstickDBEntity> SelectAll()
        {
            StringBuilder query = new StringBuilder();
            SetSelectAllSQL(query);

            // With no filter, null is passed as the parameter object. ToList returns a fully
            // loaded list of every yardstick, unordered because no ORDER BY is added.
            return Connection.Query<YardstickDBEntity>(query.ToString(), null).ToList();
        }

        /// <summary>
        /// 物差情報DBを登録します
        /// </summary>
        /// <param name="entities">物差情報DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_Yardsticks");
            // The fourteen values are positional, so the placeholder order must match the
            // M_Yardsticks column order. Each placeholder binds to the entity property of the same
            // name.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @YardstickDisplayCode,");
            query.Append(" @YardstickName,");
            query.Append(" @YardstickNameKana,");
            query.Append(" @YardstickNameAlias,");
            query.Append(" @YardstickStandardName,");
            query.Append(" @PriceTableType,");
            query.Append(" @UnitFormula,");
            query.Append(" @UnitPriceRoundFormula,");
            query.Append(" @Document,");
            query.Append(" @UpdateDate,");
            query.Append(" @StatementYearMonth,");
            query.Append(" @Remarks,");
            query.Append(" @DisplayOrder)");

            // Dapper runs one INSERT per entity and sums the affected rows. An empty list gives 0
            // and writes nothing.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
