/*
 * Reads and bulk-inserts standard unit prices, which are keyed by basic unit price code, basic
 * unit price sequence and standard unit price sequence. Each row also carries night, snow and
 * time-constraint correction states, an achievement code, a unit price and a document. Select
 * returns, for one code, only the rows whose basic sequence is 1, in standard sequence order.
 * Insert hands the whole list to DaoExtension.ExecuteAsync with the inherited Transaction and a
 * cancellation token.
 */
#region

using System.Collections.Generic;
using System.Data.SQLite;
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
    ///     標準単価マスタデータアクセスオブジェクト
    /// </summary>
    public sealed class StandardUnitPriceDao : BaseDao
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public StandardUnitPriceDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public StandardUnitPriceDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection,
            transaction)
        {
        }

        /// <summary>
        ///     主キー条件検索
        /// </summary>
        /// <param name="basicUniPriceCode">基本単価コード</param>
        /// <returns>エンティティ</returns>
        public IEnumerable<StandardUnitPriceDBEntity> Select(string basicUniPriceCode)
        {
            // All nine columns are selected by name, so the properties on
            // StandardUnitPriceDBEntity must carry these names to be filled.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" BasicUnitPriceCode,");
            builder.Append(" BasicUnitPriceSequence,");
            builder.Append(" StandardUnitPriceSequence,");
            builder.Append(" NightCorrectionState,");
            builder.Append(" SnowCorrectionState,");
            builder.Append(" TimeConstraintCorrectionState,");
            builder.Append(" AccomplishCode,");
            builder.Append(" UnitPrice,");
            builder.Append(" Document");
            builder.Append(" FROM M_StandardUnitPrices");
            builder.Append(" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");
            // The basic sequence is fixed at 1 in the SQL, not taken from a parameter. Rows under
            // the same code with sequence 2 or higher are never returned by this method.
            builder.Append(" AND BasicUnitPriceSequence = 1");
            // The result has no duplicate-row check. For a code holding standard sequences 3, 1, 2
            // under basic sequence 1, rows come back as 1, 2, 3.
            builder.Append(" ORDER BY StandardUnitPriceSequence");

            // The anonymous property must be named BasicUnitPriceCode to bind to
            // @BasicUnitPriceCode, whatever the method parameter is called.
            var query = new
            {
                BasicUnitPriceCode = basicUniPriceCode
            };

            // An unknown code gives an empty sequence, not null. Callers that expect at least one
            // price must check for that.
            return Connection.Query<StandardUnitPriceDBEntity>(builder.ToString(), query);
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <returns>SQLから返却された値</returns>
        public Task<int> Insert(IList<StandardUnitPriceDBEntity> entities, CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_StandardUnitPrices");
            // VALUES with no column list fills the nine columns in table order. The parameter
            // order here must follow the table's declared column order exactly.
            builder.Append(" VALUES(");
            builder.Append(" @BasicUnitPriceCode,");
            builder.Append(" @BasicUnitPriceSequence,");
            builder.Append(" @StandardUnitPriceSequence,");
            builder.Append(" @NightCorrectionState,");
            builder.Append(" @SnowCorrectionState,");
            builder.Append(" @TimeConstraintCorrectionState,");
            builder.Append(" @AccomplishCode,");
            builder.Append(" @UnitPrice,");
            builder.Append(" @Document)");

            // The Task is returned unawaited, so the caller must await it before committing or
            // closing the Connection.
            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
