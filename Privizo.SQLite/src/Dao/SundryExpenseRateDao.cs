/*
 * Reads one sundry expense rate by basic unit price code and basic unit price sequence, and
 * bulk-inserts rate rows. Select accepts only a single matching row and returns null otherwise.
 * Insert hands the list, the inherited Transaction and a cancellation token to
 * DaoExtension.ExecuteAsync.
 */
#region

using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

#endregion

namespace Privizo.SQLite.Dao
{
    /// <summary>
    ///     経費率マスタデータアクセスオブジェクト
    /// </summary>
    public class SundryExpenseRateDao : BaseDao
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public SundryExpenseRateDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public SundryExpenseRateDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection,
            transaction)
        {
        }

        /// <summary>
        ///     主キー条件検索
        /// </summary>
        /// <param name="basicUnitPriceCode">基準単価コード</param>
        /// <param name="basicUnitPriceSequence">基準単価連番</param>
        /// <returns>エンティティ</returns>
        public SundryExpenseRateDBEntity Select(string basicUnitPriceCode, short basicUnitPriceSequence)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MSER.BasicUnitPriceCode AS BasicUnitPriceCode,");
            builder.Append(" MSER.BasicUnitPriceSequence AS BasicUnitPriceSequence,");
            builder.Append(" MSER.Rate AS Rate");
            // The MSER alias with AS names keeps the result column names equal to the entity's
            // property names for Dapper's mapping.
            builder.Append(" FROM M_SundryExpenseRates MSER");
            builder.Append(" WHERE MSER.BasicUnitPriceCode = @BasicUnitPriceCode");
            builder.Append(" AND MSER.BasicUnitPriceSequence = @BasicUnitPriceSequence");

            // Both values are bound as parameters. The short basicUnitPriceSequence is compared in
            // SQLite as an integer.
            var query = new
            {
                BasicUnitPriceCode = basicUnitPriceCode,
                BasicUnitPriceSequence = basicUnitPriceSequence
            };

            // Dapper's default buffering reads all matching rows into memory here. The Count and
            // ElementAt calls that follow therefore do not re-run the query.
            var result = Connection.Query<SundryExpenseRateDBEntity>(builder.ToString(), query);
            // Both zero and more than one match give null. A caller cannot tell a missing rate
            // from a duplicated key: two rows for the same code and sequence both yield null.
            if (result.Count() != 1)
            {
                return null;
            }

            // This is reached only when exactly one row matched, so index 0 is that row.
            return result.ElementAt(0);
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <returns>SQLから返却された値</returns>
        public Task<int> Insert(IList<SundryExpenseRateDBEntity> entities,
            CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SundryExpenseRates");
            // No column list is given, so the table must have exactly the columns code, sequence
            // and rate, in that order.
            builder.Append(" VALUES( ");
            builder.Append(" @BasicUnitPriceCode,");
            builder.Append(" @BasicUnitPriceSequence,");
            builder.Append(" @Rate)");

            // The Task is returned unawaited. Await it before committing the Transaction so that
            // all rate rows are included.
            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
