/*
 * Maintains the site-closing coefficient rows of M_MarketUnitPriceSiteClosingCoefficients, grouped
 * into sets keyed by basic unit price year, month, revision and category code. Each row in a set
 * carries a coefficient code, an accomplish code, a name, a section and the coefficient value.
 * Select reads one whole set, Insert adds one row and Delete removes a whole set, so replacing a
 * set means deleting it and inserting each row anew. Every method runs one Dapper statement on the
 * BaseDao connection and leaves transactions to the caller.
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
    public class MarketUnitPriceSiteClosingCoefficientDao : BaseDao
    {
        public MarketUnitPriceSiteClosingCoefficientDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns all rows of the set, enabled or not, since there is no Enabled filter. Row order
        /// is whatever the database yields, because there is no ORDER BY. ToArray runs the query to
        /// completion before returning, and an empty set gives an empty array rather than null.
        /// </summary>
        public IEnumerable<MarketUnitPriceSiteClosingCoefficientDBEntity> Select(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            // Columns are selected without aliases, so Dapper matches each one to the entity
            // property of the identical name.
            sql.Append(" BasicUnitPriceYear,");
            sql.Append(" BasicUnitPriceMonth,");
            sql.Append(" BasicUnitPriceRevision,");
            sql.Append(" BasicUnitPriceCategoryCode,");
            sql.Append(" CoefficientCode,");
            sql.Append(" AccomplishCode,");
            sql.Append(" CoefficientName,");
            sql.Append(" CoefficientSection,");
            sql.Append(" Coefficient,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_MarketUnitPriceSiteClosingCoefficients");
            sql.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
            sql.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sql.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");

            return Connection.Query<MarketUnitPriceSiteClosingCoefficientDBEntity>(sql.ToString(), new { BasicUnitPriceYear = basicUnitPriceYear, BasicUnitPriceMonth = basicUnitPriceMonth, BasicUnitPriceRevision = basicUnitPriceRevision, BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode }).ToArray();
        }

        /// <summary>
        /// All twelve target columns are named, so the statement does not depend on the table's
        /// column order. Returns 1 when the row is added; a rejected row, such as a duplicate key,
        /// surfaces as an exception.
        /// </summary>
        public int Insert(MarketUnitPriceSiteClosingCoefficientDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_MarketUnitPriceSiteClosingCoefficients(");
            sql.Append(" BasicUnitPriceYear,");
            sql.Append(" BasicUnitPriceMonth,");
            sql.Append(" BasicUnitPriceRevision,");
            sql.Append(" BasicUnitPriceCategoryCode,");
            sql.Append(" CoefficientCode,");
            sql.Append(" AccomplishCode,");
            sql.Append(" CoefficientName,");
            sql.Append(" CoefficientSection,");
            sql.Append(" Coefficient,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp) ");
            sql.Append(" VALUES ( ");
            sql.Append(" @BasicUnitPriceYear,");
            sql.Append(" @BasicUnitPriceMonth,");
            sql.Append(" @BasicUnitPriceRevision,");
            sql.Append(" @BasicUnitPriceCategoryCode,");
            sql.Append(" @CoefficientCode,");
            sql.Append(" @AccomplishCode,");
            sql.Append(" @CoefficientName,");
            sql.Append(" @CoefficientSection,");
            sql.Append(" @Coefficient,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Each parameter copies the entity property of the same name. A new column must be
            // added to the column list, the VALUES list and this object.
            return Connection.Execute(sql.ToString(),
                              new
                              {
                                  BasicUnitPriceYear = entity.BasicUnitPriceYear,
                                  BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
                                  BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
                                  BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
                                  CoefficientCode = entity.CoefficientCode,
                                  AccomplishCode = entity.AccomplishCode,
                                  CoefficientName = entity.CoefficientName,
                                  CoefficientSection = entity.CoefficientSection,
                                  Coefficient = entity.Coefficient,
                                  Enabled = entity.Enabled,
                                  UpdateUserCode = entity.UpdateUserCode,
                                  UpdateTimestamp = entity.UpdateTimestamp
                              });
        }

        /// <summary>
        /// Deletes every row whose four key parts all match, enabled or not, and returns how many
        /// were removed. A result of 0 only means the set held no rows and is not treated as an
        /// error.
        /// </summary>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            var sql = new StringBuilder();

            sql.Append("DELETE FROM M_MarketUnitPriceSiteClosingCoefficients");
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
