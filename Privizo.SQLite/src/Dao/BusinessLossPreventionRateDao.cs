/*
 * Reads the business loss-prevention correction rate rows for one unit-price code and sequence,
 * ordered by rate sequence. Each row carries a display name, a minimum value, a maximum value and
 * a rate.
 */
namespace Privizo.SQLite.Dao
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using Dapper;
    using Privizo.SQLite.DBEntities;
    using Privizo.SQLite.Dao.Bases;

    /// <summary>
    /// 営業損料補正率テーブルデータアクセスクラス。
    /// </summary>
    public class BusinessLossPreventionRateDao : BaseDao
    {
        /// <summary>
        /// <see cref="BusinessLossPreventionRateDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        public BusinessLossPreventionRateDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 営業損料補正率テーブルのデータリストを抽出します。
        /// </summary>
        /// <param name="basicUnitPriceCode">単価コード。</param>
        /// <param name="basicUnitPriceSequence">単価番号。</param>
        /// <returns>エンティティリスト。</returns>
        public IEnumerable<BusinessLossPreventionRateDBEntity> Select(string basicUnitPriceCode, string basicUnitPriceSequence)
        {
            // Each column is aliased to its own name, so Dapper maps it onto the entity property
            // of the same name.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MBLPR.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" MBLPR.BasicUnitPriceSequence AS BasicUnitPriceSequence,");
            sql.Append(" MBLPR.RateSequence AS RateSequence,");
            sql.Append(" MBLPR.DisplayName AS DisplayName,");
            sql.Append(" MBLPR.MinimumValue AS MinimumValue,");
            sql.Append(" MBLPR.MaximumValue AS MaximumValue,");
            sql.Append(" MBLPR.Rate AS Rate");
            sql.Append(" FROM M_BusinessLossPreventionRates MBLPR");
            sql.Append(" WHERE MBLPR.BasicUnitPriceCode = @BasicUnitPriceCode");
            // Both code and sequence must match, and the sequence is bound as the string the
            // caller passes.
            sql.Append(" AND MBLPR.BasicUnitPriceSequence = @BasicUnitPriceSequence");
            // Ordering by RateSequence returns the rows in ascending rate sequence, for example 1,
            // 2, 3; an unmatched pair yields an empty list.
            sql.Append(" ORDER BY MBLPR.RateSequence");

            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode,
                BasicUnitPriceSequence = basicUnitPriceSequence
            };

            return this.Connection.Query<BusinessLossPreventionRateDBEntity>(sql.ToString(), param);
        }
    }
}
