/*
 * Reads and bulk-inserts rows of M_ExpenseKindLimitPriceRoundFormulas, which holds one rounding
 * formula per expense kind code. Select looks up a single row by code. Insert writes a list of
 * entities using the Transaction held by BaseDao.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    public class ExpenseKindLimitPriceRoundFormulaDao : BaseDao
    {
        public ExpenseKindLimitPriceRoundFormulaDao(SQLiteConnection connection) : base(connection)
        {
        }

        public ExpenseKindLimitPriceRoundFormulaDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 経費内訳端数処理計算式を取得します
        /// </summary>
        /// <param name="expenseKindCode">経費内訳コード</param>
        /// <returns>経費内訳端数処理計算式</returns>
        public ExpenseKindLimitPriceRoundFormulaDBEntity Select(string expenseKindCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" ExpenseKindCode,");
            sql.Append(" RoundFormula");
            sql.Append(" FROM M_ExpenseKindLimitPriceRoundFormulas");
            sql.Append(" WHERE ExpenseKindCode = @ExpenseKindCode");

            var param = new
            {
                ExpenseKindCode = expenseKindCode
            };

            // SingleOrDefault returns null when the code has no row and throws when more than one
            // row matches, so the table must hold at most one formula per code.
            return Connection.Query<ExpenseKindLimitPriceRoundFormulaDBEntity>(sql.ToString(), param).SingleOrDefault();
        }

        /// <summary>
        /// 経費内訳端数処理計算式を挿入します
        /// </summary>
        /// <param name="entities">経費内訳端数処理計算式一覧</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>影響を受けた行数</returns>
        public Task<int> Insert(IList<ExpenseKindLimitPriceRoundFormulaDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            // The VALUES list names no columns, so the parameters bind by position and must follow
            // the table's column order: code first, formula second.
            sql.Append("INSERT INTO M_ExpenseKindLimitPriceRoundFormulas VALUES(");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @RoundFormula)");

            // Dapper runs the statement once per entity in the list, and the task's result is the
            // summed affected row count; an empty list inserts nothing and yields 0.
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
