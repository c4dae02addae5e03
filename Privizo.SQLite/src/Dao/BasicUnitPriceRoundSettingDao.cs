/*
 * Reads and bulk-inserts the rounding settings attached to unit-price codes. Select filters by
 * code on the plain connection. Insert writes a whole list, one command per entity, under the
 * transaction given to the two-argument constructor, so the rows commit or roll back together.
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
    /// 単価表丸め設定テーブルデータアクセスクラス。
    /// </summary>
    public class BasicUnitPriceRoundSettingDao : BaseDao
    {
        /// <summary>
        /// <see cref="BasicUnitPriceRoundSettingDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLite DB接続。</param>
        public BasicUnitPriceRoundSettingDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// <see cref="BasicUnitPriceRoundSettingDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLite DB接続。</param>
        /// <param name="transaction">SQLiteトランザクション。</param>
        public BasicUnitPriceRoundSettingDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 単価表丸め設定テーブルからデータを抽出します。
        /// </summary>
        /// <param name="basicUnitPriceCode">単価コード。</param>
        /// <returns>単価表丸め設定テーブルのエンティティリスト。</returns>
        public IEnumerable<BasicUnitPriceRoundSettingDBEntity> Select(string basicUnitPriceCode)
        {
            // SELECT * returns every column, and each entity is filled by matching column names; a
            // code with no settings gives an empty list.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" *");
            sql.Append(" FROM M_BasicUnitPriceRoundSettings");
            sql.Append(" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");

            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode
            };

            return this.Connection.Query<BasicUnitPriceRoundSettingDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// 単価表丸め設定テーブルにデータをインサートします。
        /// </summary>
        /// <param name="entities">エンティティリスト。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>1を返します。</returns>
        public Task<int> Insert(IList<BasicUnitPriceRoundSettingDBEntity> entities, CancellationToken cancellationToken)
        {
            // The INSERT names no columns, so the nine values bind by position. Their order here
            // must follow the table's column order exactly, and a table with a different column
            // count makes the statement fail.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_BasicUnitPriceRoundSettings");
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @IsYenStop,");
            sql.Append(" @YenStopLength,");
            sql.Append(" @YenStopMethod,");
            sql.Append(" @IsSignificantDigits,");
            sql.Append(" @SignificantDigitsLength,");
            sql.Append(" @SignificantDigitsMethod,");
            sql.Append(" @RoundLength,");
            sql.Append(" @RoundMethod)");

            // Dapper runs the statement once per list element, and the task's result is the sum of
            // affected rows, for example 3 for three entities. An empty list runs nothing and
            // yields 0. The cancellation token is passed through to the commands.
            return this.Connection.ExecuteAsync(sql.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
