/*
 * Reads and bulk-inserts rows of M_YardstickConditionInheritedConditions. Each row pairs a
 * yardstick's condition code and condition item code with an inherited price table type, price
 * table code, condition code and condition item code. Select filters on one yardstick code and
 * runs on the Connection inherited from BaseDao. Insert writes a whole list and also passes the
 * Transaction given to the second constructor, so the rows can be committed or rolled back
 * together with the caller's other writes.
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
    /// 物差情報-条件継承条件情報DAO
    /// </summary>
    public class YardstickConditionInheritedConditionDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickConditionInheritedConditionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランザクション</param>
        public YardstickConditionInheritedConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 選択コードを基に物差情報-条件情報-継承条件情報DBを取得します
        /// </summary>
        /// <param name="yardstickCode">物差情報.物差Code</param>
        /// <returns> 物差情報-条件情報-継承条件情報</returns>
        public IEnumerable<YardstickConditionInheritedConditionDBEntity> Select(string yardstickCode)
        {
            // The SQL text holds only the @YardstickCode placeholder, and Dapper binds the value
            // from the anonymous object below, so the code is never pasted into the SQL.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MYCIC.YardstickCode,");
            query.Append(" MYCIC.ConditionCode,");
            query.Append(" MYCIC.ConditionItemCode,");
            query.Append(" MYCIC.InheritedPriceTableType,");
            query.Append(" MYCIC.InheritedPriceTableCode,");
            query.Append(" MYCIC.InheritedConditionCode,");
            query.Append(" MYCIC.InheritedConditionItemCode");
            query.Append(" FROM M_YardstickConditionInheritedConditions MYCIC");
            // The match is exact equality, so a null yardstickCode binds as SQL NULL, the
            // comparison is never true, and no rows come back.
            query.Append(" WHERE MYCIC.YardstickCode = @YardstickCode");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // Dapper maps each selected column to the entity property with the same name. There is
            // no ORDER BY, so row order is whatever SQLite returns. An unknown code yields an
            // empty sequence, not null.
            return Connection.Query<YardstickConditionInheritedConditionDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 物差情報-条件情報-継承条件情報DBを登録します
        /// </summary>
        /// <param name="entities">物差情報-条件情報-継承条件情報DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickConditionInheritedConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickConditionInheritedConditions");
            // VALUES has no column list, so the seven placeholders must follow the table's column
            // order exactly. Adding a column to the table or reordering its columns means this
            // list must change too.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @ConditionCode,");
            query.Append(" @ConditionItemCode,");
            query.Append(" @InheritedPriceTableType,");
            query.Append(" @InheritedPriceTableCode,");
            query.Append(" @InheritedConditionCode,");
            query.Append(" @InheritedConditionItemCode)");

            // When Dapper is given a list, it runs the INSERT once per entity and the task's
            // result is the sum of affected rows. For example, three entities give 3, and an empty
            // list runs nothing and gives 0.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
