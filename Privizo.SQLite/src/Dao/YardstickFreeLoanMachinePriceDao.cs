/*
 * Reads and bulk-inserts rows of M_YardstickFreeLoanMachinePrices. Each row gives a yardstick's
 * constitution sequence an expense kind aggregate code, a selection formula, an input type, a
 * formula and a round formula. Select filters on one yardstick code through the inherited
 * Connection. Insert writes a list using the Transaction from the second constructor, so the rows
 * can commit together with the yardstick's other tables.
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
    /// 物差情報-リース機械費計算式情報DAO
    /// </summary>
    public class YardstickFreeLoanMachinePriceDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickFreeLoanMachinePriceDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランザクション</param>
        public YardstickFreeLoanMachinePriceDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 選択コードを基に物差情報-リース機械費計算式情報DBを取得します
        /// </summary>
        /// <param name="yardstickCode">物差情報.物差Code</param>
        /// <returns>物差情報-リース機械費計算式情報</returns>
        public IEnumerable<YardstickFreeLoanMachinePriceDBEntity> Select(string yardstickCode)
        {
            // The table is aliased MYFLMP, and every column is qualified with that alias. Dapper
            // still maps by the bare column names.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MYFLMP.YardstickCode,");
            query.Append(" MYFLMP.ConstitutionSequence,");
            query.Append(" MYFLMP.ExpenseKindAggregateCode,");
            query.Append(" MYFLMP.SelectionFormula,");
            query.Append(" MYFLMP.InputType,");
            query.Append(" MYFLMP.Formula,");
            query.Append(" MYFLMP.RoundFormula");
            query.Append(" FROM M_YardstickFreeLoanMachinePrices MYFLMP");
            // Exact match on one yardstick code. A null code binds as NULL and matches no rows.
            query.Append(" WHERE MYFLMP.YardstickCode = @YardstickCode");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // The result can hold several rows per yardstick, one per stored constitution sequence
            // entry. There is no ORDER BY, so their order is not fixed. An unknown code gives an
            // empty sequence.
            return Connection.Query<YardstickFreeLoanMachinePriceDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 物差情報-リース機械費計算式情報DBを登録します
        /// </summary>
        /// <param name="entities">物差情報-リース機械費計算式情報DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickFreeLoanMachinePriceDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickFreeLoanMachinePrices");
            // VALUES has no column list, so the seven placeholders must follow the table's column
            // order exactly.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @ConstitutionSequence,");
            query.Append(" @ExpenseKindAggregateCode,");
            query.Append(" @SelectionFormula,");
            query.Append(" @InputType,");
            query.Append(" @Formula,");
            query.Append(" @RoundFormula)");

            // Dapper executes the INSERT once for each entity and the task yields the summed row
            // count: for example 3 for three formulas, and 0 for an empty list.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
