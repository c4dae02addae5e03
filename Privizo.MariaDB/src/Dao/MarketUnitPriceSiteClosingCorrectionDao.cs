/*
 * Maintains the site-closing correction rows of M_MarketUnitPriceSiteClosingCorrections, grouped
 * into sets keyed by basic unit price year, month, revision and category code. Beside those keys,
 * each row holds a BasicUnitPriceCode, a BasicUnitPriceSequence and a CoefficientCode. Select
 * reads one whole set, Insert writes one row and Delete clears a whole set, so replacing a set
 * takes a Delete followed by one Insert per row. All three run single Dapper statements on the
 * BaseDao connection and leave transactions to the caller.
 */
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class MarketUnitPriceSiteClosingCorrectionDao : BaseDao
    {
        public MarketUnitPriceSiteClosingCorrectionDao(MySqlConnection connection) : base(connection)
        {
        }


        /// <summary>
        /// 補正係数を取得する。
        /// </summary>
        /// <param name="basicUnitPriceYear">基本単価有効年</param>
        /// <param name="basicUnitPriceMonth">基本単価有効月</param>
        /// <param name="basicUnitPriceRevision">基本単価有効リビジョン</param>
        /// <param name="basicUnitPriceCategoryCode">基本単価登録区分</param>
        public IEnumerable<MarketUnitPriceSiteClosingCorrectionDBEntity> Select(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            // The query has no Enabled filter, so disabled rows are returned too, and with no
            // ORDER BY the row order is up to the database. ToArray finishes reading before the
            // method returns, and an empty set gives an empty array, not null.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            // Columns carry no aliases, so Dapper fills entity properties whose names equal the
            // column names.
            sql.Append(" BasicUnitPriceYear,");
            sql.Append(" BasicUnitPriceMonth,");
            sql.Append(" BasicUnitPriceRevision,");
            sql.Append(" BasicUnitPriceCategoryCode,");
            sql.Append(" BasicUnitPriceCode,");
            sql.Append(" BasicUnitPriceSequence,");
            sql.Append(" CoefficientCode,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_MarketUnitPriceSiteClosingCorrections");
            sql.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
            sql.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sql.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");

            return Connection.Query<MarketUnitPriceSiteClosingCorrectionDBEntity>(sql.ToString(), new { BasicUnitPriceYear = basicUnitPriceYear, BasicUnitPriceMonth = basicUnitPriceMonth, BasicUnitPriceRevision = basicUnitPriceRevision, BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode }).ToArray();
        }

        /// <summary>
        /// The ten target columns are listed by name, so the table's physical column order does not
        /// matter. Returns 1 for an added row; a row the database rejects, for example on a
        /// duplicate key, raises an exception instead.
        /// </summary>
        public int Insert(MarketUnitPriceSiteClosingCorrectionDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_MarketUnitPriceSiteClosingCorrections(");
            sql.Append(" BasicUnitPriceYear,");
            sql.Append(" BasicUnitPriceMonth,");
            sql.Append(" BasicUnitPriceRevision,");
            sql.Append(" BasicUnitPriceCategoryCode,");
            sql.Append(" BasicUnitPriceCode,");
            sql.Append(" BasicUnitPriceSequence,");
            sql.Append(" CoefficientCode,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp) ");
            sql.Append(" VALUES (");
            sql.Append(" @BasicUnitPriceYear,");
            sql.Append(" @BasicUnitPriceMonth,");
            sql.Append(" @BasicUnitPriceRevision,");
            sql.Append(" @BasicUnitPriceCategoryCode,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @BasicUnitPriceSequence,");
            sql.Append(" @CoefficientCode,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // The anonymous object mirrors the entity field by field. Adding a column means
            // extending the column list, the VALUES list and this object together.
            return Connection.Execute(sql.ToString(),
                              new
                              {
                                  BasicUnitPriceYear = entity.BasicUnitPriceYear,
                                  BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
                                  BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
                                  BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
                                  BasicUnitPriceCode = entity.BasicUnitPriceCode,
                                  BasicUnitPriceSequence = entity.BasicUnitPriceSequence,
                                  CoefficientCode = entity.CoefficientCode,
                                  Enabled = entity.Enabled,
                                  UpdateUserCode = entity.UpdateUserCode,
                                  UpdateTimestamp = entity.UpdateTimestamp
                              });
        }

        /// <summary>
        /// Clears every row of the set whose four key parts all match, enabled or not, and returns
        /// the count removed. A result of 0 just means nothing was stored for that set.
        /// </summary>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            var sql = new StringBuilder();

            sql.Append("DELETE FROM M_MarketUnitPriceSiteClosingCorrections");
            sql.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
            sql.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sql.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");

            return Connection.Execute(sql.ToString(),
                              new
                              {
                                  BasicUnitPriceYear = basicUnitPriceYear,
                                  BasicUnitPriceMonth = basicUnitPriceMonth,
                                  BasicUnitPriceRevision = basicUnitPriceRevision,
                                  BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
                              });
        }
    }
}
