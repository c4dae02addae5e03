/*
 * Reads the rate-formula detail rows of one unit-price code, restricted to its first sequence and
 * ordered by rate sequence.
 */
namespace Privizo.SQLite.Dao
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using Dapper;
    using Privizo.SQLite.DBEntities;
    using Privizo.SQLite.Dao.Bases;

    /// <summary>
    /// 単価計算式詳細テーブルデータアクセスクラス。
    /// </summary>
    public class BasicUnitPriceRateDetailDao : BaseDao
    {
        /// <summary>
        /// <see cref="BasicUnitPriceRateDetailDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLite接続。</param>
        public BasicUnitPriceRateDetailDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 単価計算式詳細テーブルからデータリストを抽出します。
        /// </summary>
        /// <param name="basicUnitPriceCode">単価計算式コード。</param>
        /// <returns>エンティティリスト。</returns>
        public IEnumerable<RateDetailDBEntity> SelectList(string basicUnitPriceCode)
        {
            // SELECT * maps every column by name onto the entity, and Dapper ignores columns with
            // no matching property. Only rows whose BasicUnitPriceSequence is 1 are returned,
            // ascending by RateSequence.
            var sql = @"
              SELECT *
              FROM M_RateDetails
              WHERE BasicUnitPriceCode = @basicUnitPriceCode
                AND BasicUnitPriceSequence = 1
              ORDER BY RateSequence
            ";
            var param = new
            {
                basicUnitPriceCode = basicUnitPriceCode
            };

            // An unknown code yields an empty list, not null.
            return this.Connection.Query<RateDetailDBEntity>(sql, param);
        }
    }
}
