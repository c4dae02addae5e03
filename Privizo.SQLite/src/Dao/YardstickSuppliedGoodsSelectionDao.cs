/*
 * Reads and bulk-inserts rows of M_YardstickSuppliedGoodsSelections. Each row gives a yardstick's
 * constitution sequence an expense kind aggregate code and a selection formula. Select returns
 * every row for one yardstick code through the inherited Connection. Insert writes a list using
 * the Transaction from the second constructor, so the rows can commit along with the yardstick's
 * other tables.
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
    /// 物差情報-支給品選定式情報DAO
    /// </summary>
    public class YardstickSuppliedGoodsSelectionDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickSuppliedGoodsSelectionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランサクション</param>
        public YardstickSuppliedGoodsSelectionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 選択コードを基に物差情報-支給品選定式情報DBを取得します
        /// </summary>
        /// <param name="yardstickCode">物差情報.物差Code</param>
        /// <returns>物差情報-支給品選定式情報</returns>
        public IEnumerable<YardstickSuppliedGoodsSelectionDBEntity> Select(string yardstickCode)
        {
            // Columns are qualified with the YSGS alias, but Dapper maps them by their bare names
            // onto the entity's properties.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" YSGS.YardstickCode,");
            query.Append(" YSGS.ConstitutionSequence,");
            query.Append(" YSGS.ExpenseKindAggregateCode,");
            query.Append(" YSGS.SelectionFormula");
            query.Append(" FROM M_YardstickSuppliedGoodsSelections YSGS");
            // Exact match on one yardstick code. A null code binds as NULL and matches nothing.
            query.Append(" WHERE YSGS.YardstickCode = @YardstickCode");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // Several rows may come back for one yardstick, one per stored constitution sequence
            // entry. With no ORDER BY, their order is not fixed. An unknown code gives an empty
            // sequence.
            return Connection.Query<YardstickSuppliedGoodsSelectionDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 物差情報-支給品選定式情報DBを登録します
        /// </summary>
        /// <param name="entities">物差情報-支給品選定式情報DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickSuppliedGoodsSelectionDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickSuppliedGoodsSelections");
            // The VALUES list is positional, so the four placeholders must match the table's
            // column order.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @ConstitutionSequence,");
            query.Append(" @ExpenseKindAggregateCode,");
            query.Append(" @SelectionFormula)");

            // Dapper executes the INSERT once per entity and sums the affected rows: for example 2
            // for two selections, and 0 for an empty list.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }

    }
}
