/*
 * Reads and bulk-inserts the random coefficients kept per expense kind in
 * M_ExpenseKindRandomCoefficients, where one code can own several coefficients numbered by
 * CoefficientSequence. Select returns a code's coefficients in sequence order, and Insert writes a
 * list of entities using the Transaction from BaseDao.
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
    public class ExpenseKindRandomCoefficientDao : BaseDao
    {
        public ExpenseKindRandomCoefficientDao(SQLiteConnection connection) : base(connection)
        {
        }

        public ExpenseKindRandomCoefficientDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 経費内訳ランダム係数一覧を取得します
        /// </summary>
        /// <param name="expenseKindCode">経費内訳コード</param>
        /// <returns>経費内訳ランダム係数一覧</returns>
        public IEnumerable<ExpenseKindRandomCoefficientDBEntity> Select(string expenseKindCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" ExpenseKindCode,");
            sql.Append(" CoefficientSequence,");
            sql.Append(" Coefficient");
            sql.Append(" FROM M_ExpenseKindRandomCoefficients");
            sql.Append(" WHERE ExpenseKindCode = @ExpenseKindCode");
            // Sorting by CoefficientSequence returns the coefficients in their stored sequence;
            // for example, sequences 1, 2 and 3 come back as the first, second and third elements.
            sql.Append(" ORDER BY CoefficientSequence");

            var param = new
            {
                ExpenseKindCode = expenseKindCode
            };

            // ToArray materialises the rows before returning, so callers can enumerate the result
            // more than once; a code with no coefficients yields an empty array, never null.
            return Connection.Query<ExpenseKindRandomCoefficientDBEntity>(sql.ToString(), param).ToArray();
        }

        /// <summary>
        /// 経費内訳ランダム係数を挿入します
        /// </summary>
        /// <param name="entities">経費内訳ランダム係数一覧</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>影響を受けた行数</returns>
        public Task<int> Insert(IList<ExpenseKindRandomCoefficientDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            // The VALUES list names no columns, so the parameters bind by position: code, then
            // sequence, then coefficient.
            sql.Append("INSERT INTO M_ExpenseKindRandomCoefficients VALUES(");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @CoefficientSequence,");
            sql.Append(" @Coefficient)");

            // Dapper runs the insert once per entity and returns the summed affected row count; an
            // empty list yields 0.
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
