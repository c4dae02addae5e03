/*
 * Reads and bulk-inserts the unit-conversion formulas of unit-price codes. Select returns one
 * code's conversions ordered by their unit sequence. Insert writes a list of them in one batched
 * call under the transaction passed to the two-argument constructor.
 */
namespace Privizo.SQLite.Dao
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Dapper;
    using Privizo.SQLite.DBEntities;
    using Privizo.SQLite.Dao.Bases;

    /// <summary>
    /// 単価表単位換算式データアクセスクラス。
    /// </summary>
    public class BasicUnitPriceUnitConversionDao : BaseDao
    {
        /// <summary>
        /// <see cref="BasicUnitPriceUnitConversionDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        public BasicUnitPriceUnitConversionDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// <see cref="BasicUnitPriceUnitConversionDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        /// <param name="transaction">SQLiteトランザクション。</param>
        public BasicUnitPriceUnitConversionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 単価表単位換算式テーブルからデータを抽出します。
        /// </summary>
        /// <param name="basicUnitPriceCode">単価コード。</param>
        /// <returns>単価表単位換算式テーブルのエンティティリスト。</returns>
        public IEnumerable<BasicUnitPriceUnitConversionDBEntity> Select(string basicUnitPriceCode)
        {
            // SELECT * maps columns by name. Sorting by BasicUnitPriceUnitSequence returns
            // conversions in sequence order, for example 1, 2, 3, whatever order they were
            // inserted in.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" *");
            sql.Append(" FROM M_BasicUnitPriceUnitConversions");
            sql.Append(" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");
            sql.Append(" ORDER BY BasicUnitPriceUnitSequence");

            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode
            };

            // A code with no conversions returns an empty list rather than null.
            return this.Connection.Query<BasicUnitPriceUnitConversionDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// 単価表単位換算式テーブルにデータをインサートします。
        /// </summary>
        /// <param name="entities">エンティティリスト。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>1を返します。</returns>
        public Task<int> Insert(IList<BasicUnitPriceUnitConversionDBEntity> entities, CancellationToken cancellationToken)
        {
            // No column list is given, so the five values must follow the table's column order:
            // code, unit sequence, unit, factor, rounding formula.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_BasicUnitPriceUnitConversions");
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @BasicUnitPriceUnitSequence,");
            sql.Append(" @Unit,");
            sql.Append(" @Factor,");
            sql.Append(" @RoundFormula)");

            // Dapper runs the insert once per element, and the result is the total inserted rows;
            // with an empty list nothing runs and the result is 0.
            return this.Connection.ExecuteAsync(sql.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
