/*
 * Reads and writes rows of C_UnitPriceKindsToPriceTables, each tying a unit price key (district
 * code, year, month, revision) and a price table standard key (year, month, revision) to a price
 * table and an orderer category. Both Select overloads join each row to
 * M_PriceTableOrdererCategories so results carry the category name, and sort by DisplayOrder.
 * Insert computes DisplayOrder in SQL rather than taking it from the caller. The Delete overloads
 * remove either every row under a unit price key or only the rows under one standard of it. Each
 * method runs one Dapper statement on the connection given to the constructor.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class UnitPriceKindToPriceTableDao : BaseDao
    {
        /// <summary>
        /// The connection goes to BaseDao, which exposes it as Connection for every method here;
        /// nothing in this class opens, closes or disposes it, so its state and any transaction are
        /// the caller's to manage.
        /// </summary>
        public UnitPriceKindToPriceTableDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Select
        /// </summary>
        /// <returns>IEnumerable UnitPriceKindToPriceTableDBEntity</returns>
        public IEnumerable<UnitPriceKindToPriceTableDBEntity> Select()
        {
            // Returns the links for every unit price key at once; the overload below builds the
            // same column list and join and adds a filter.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            // Each column is aliased to its own name so Dapper can match it to the entity property
            // of that name.
            sql.Append(" CUPKTPT.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sql.Append(" CUPKTPT.UnitPriceYear AS UnitPriceYear,");
            sql.Append(" CUPKTPT.UnitPriceMonth AS UnitPriceMonth,");
            sql.Append(" CUPKTPT.UnitPriceRevision AS UnitPriceRevision,");
            sql.Append(" CUPKTPT.PriceTableStandardYear AS PriceTableStandardYear,");
            sql.Append(" CUPKTPT.PriceTableStandardMonth AS PriceTableStandardMonth,");
            sql.Append(" CUPKTPT.PriceTableStandardRevision AS PriceTableStandardRevision,");
            sql.Append(" CUPKTPT.PriceTableYear AS PriceTableYear,");
            sql.Append(" CUPKTPT.PriceTableMonth AS PriceTableMonth,");
            sql.Append(" CUPKTPT.PriceTableRevision AS PriceTableRevision,");
            // The category code is read from the joined master row; because the join requires it
            // to equal the link's own code, the value is the same either way.
            sql.Append(" MPTOC.PriceTableOrdererCategoryCode AS PriceTableOrdererCategoryCode,");
            // The category name exists only in the master table, which is the reason for the join.
            sql.Append(" MPTOC.PriceTableOrdererCategoryName AS PriceTableOrdererCategoryName,");
            sql.Append(" CUPKTPT.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM C_UnitPriceKindsToPriceTables CUPKTPT");
            // INNER JOIN drops any link whose price table year, month, revision and category code
            // have no matching master row, so such links never appear in the result.
            sql.Append(" INNER JOIN M_PriceTableOrdererCategories MPTOC");
            sql.Append(" ON MPTOC.PriceTableYear = CUPKTPT.PriceTableYear");
            sql.Append(" AND MPTOC.PriceTableMonth = CUPKTPT.PriceTableMonth");
            sql.Append(" AND MPTOC.PriceTableRevision = CUPKTPT.PriceTableRevision");
            sql.Append(" AND MPTOC.PriceTableOrdererCategoryCode = CUPKTPT.PriceTableOrdererCategoryCode");
            // The ordering spans all unit price keys together, so rows from different keys that
            // share a DisplayOrder interleave instead of being grouped by key.
            sql.Append(" ORDER BY CUPKTPT.DisplayOrder");

            // Dapper maps each result row to a new entity by column name; the query does no
            // paging, so the whole table is read.
            return Connection.Query<UnitPriceKindToPriceTableDBEntity>(sql.ToString());
        }

        /// <summary>
        /// Select
        /// </summary>
        /// <param name="unitPriceDistrictCode">Unit price district code</param>
        /// <param name="unitPriceYear">Unit price year</param>
        /// <param name="unitPriceMonth">Unit price month</param>
        /// <param name="unitPriceRevision">Unit price revision</param>
        /// <returns>IEnumerable UnitPriceKindToPriceTableDBEntity</returns>
        public IEnumerable<UnitPriceKindToPriceTableDBEntity> Select(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
        {
            // Same column list and join as the parameterless Select, narrowed to one unit price
            // key.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CUPKTPT.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sql.Append(" CUPKTPT.UnitPriceYear AS UnitPriceYear,");
            sql.Append(" CUPKTPT.UnitPriceMonth AS UnitPriceMonth,");
            sql.Append(" CUPKTPT.UnitPriceRevision AS UnitPriceRevision,");
            sql.Append(" CUPKTPT.PriceTableStandardYear AS PriceTableStandardYear,");
            sql.Append(" CUPKTPT.PriceTableStandardMonth AS PriceTableStandardMonth,");
            sql.Append(" CUPKTPT.PriceTableStandardRevision AS PriceTableStandardRevision,");
            sql.Append(" CUPKTPT.PriceTableYear AS PriceTableYear,");
            sql.Append(" CUPKTPT.PriceTableMonth AS PriceTableMonth,");
            sql.Append(" CUPKTPT.PriceTableRevision AS PriceTableRevision,");
            sql.Append(" MPTOC.PriceTableOrdererCategoryCode AS PriceTableOrdererCategoryCode,");
            sql.Append(" MPTOC.PriceTableOrdererCategoryName AS PriceTableOrdererCategoryName,");
            sql.Append(" CUPKTPT.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM C_UnitPriceKindsToPriceTables CUPKTPT");
            sql.Append(" INNER JOIN M_PriceTableOrdererCategories MPTOC");
            sql.Append(" ON MPTOC.PriceTableYear = CUPKTPT.PriceTableYear");
            sql.Append(" AND MPTOC.PriceTableMonth = CUPKTPT.PriceTableMonth");
            sql.Append(" AND MPTOC.PriceTableRevision = CUPKTPT.PriceTableRevision");
            sql.Append(" AND MPTOC.PriceTableOrdererCategoryCode = CUPKTPT.PriceTableOrdererCategoryCode");
            // All four key parts must match; a row under another revision of the same district,
            // year and month is excluded.
            sql.Append(" WHERE CUPKTPT.UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND CUPKTPT.UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND CUPKTPT.UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND CUPKTPT.UnitPriceRevision = @UnitPriceRevision");
            // Within one unit price key, DisplayOrder is unique only per price table standard key,
            // so rows from different standards can share a value and their relative order is then
            // unspecified.
            sql.Append(" ORDER BY CUPKTPT.DisplayOrder");

            // Dapper binds parameters by property name, so each name here must equal its @
            // placeholder in the SQL text.
            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };

            return Connection.Query<UnitPriceKindToPriceTableDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="entity">UnitPriceKindToPriceTableDBEntity</param>
        /// <returns>Execution result</returns>
        public int Insert(UnitPriceKindToPriceTableDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            // VALUES lists no column names, so the twelve values must follow the table's column
            // order exactly; adding, removing or reordering a table column breaks this statement.
            sql.Append("INSERT INTO C_UnitPriceKindsToPriceTables");
            sql.Append(" VALUES ");
            sql.Append("(@UnitPriceDistrictCode,");
            sql.Append(" @UnitPriceYear,");
            sql.Append(" @UnitPriceMonth,");
            sql.Append(" @UnitPriceRevision,");
            sql.Append(" @PriceTableStandardYear,");
            sql.Append(" @PriceTableStandardMonth,");
            sql.Append(" @PriceTableStandardRevision,");
            sql.Append(" @PriceTableYear,");
            sql.Append(" @PriceTableMonth,");
            sql.Append(" @PriceTableRevision,");
            sql.Append(" @PriceTableOrdererCategoryCode,");
            // The twelfth value, DisplayOrder, comes from this subquery and not from the entity,
            // so any DisplayOrder the caller sets is not used.
            sql.Append(" (SELECT");
            // MAX over an empty set is NULL, and COALESCE turns NULL plus one into 1. Example:
            // existing orders 1, 2 and 5 give 6; no existing rows give 1.
            sql.Append(" COALESCE(MAX(CUPKTPT.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM C_UnitPriceKindsToPriceTables CUPKTPT");
            // Numbering is scoped to one unit price key plus one price table standard key; the
            // price table and category columns play no part, so different price tables under the
            // same standard share one sequence.
            sql.Append(" WHERE CUPKTPT.PriceTableStandardRevision = @PriceTableStandardRevision");
            sql.Append(" AND CUPKTPT.PriceTableStandardMonth = @PriceTableStandardMonth");
            sql.Append(" AND CUPKTPT.PriceTableStandardYear = @PriceTableStandardYear");
            sql.Append(" AND CUPKTPT.UnitPriceRevision = @UnitPriceRevision");
            sql.Append(" AND CUPKTPT.UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND CUPKTPT.UnitPriceYear = @UnitPriceYear");
            // The same @ names appear both in VALUES and in the subquery; Dapper supplies one
            // value per name, so both places always see the same key.
            sql.Append(" AND CUPKTPT.UnitPriceDistrictCode = @UnitPriceDistrictCode))");

            // Only the eleven caller-supplied columns are passed, matching the placeholders above;
            // DisplayOrder has no parameter.
            var param = new
            {
                UnitPriceDistrictCode = entity.UnitPriceDistrictCode,
                UnitPriceYear = entity.UnitPriceYear,
                UnitPriceMonth = entity.UnitPriceMonth,
                UnitPriceRevision = entity.UnitPriceRevision,
                PriceTableStandardYear = entity.PriceTableStandardYear,
                PriceTableStandardMonth = entity.PriceTableStandardMonth,
                PriceTableStandardRevision = entity.PriceTableStandardRevision,
                PriceTableYear = entity.PriceTableYear,
                PriceTableMonth = entity.PriceTableMonth,
                PriceTableRevision = entity.PriceTableRevision,
                PriceTableOrdererCategoryCode = entity.PriceTableOrdererCategoryCode
            };

            // Dapper's Execute returns the number of affected rows, which is 1 for a successful
            // single-row insert.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="unitPriceDistrictCode">Unit price district code</param>
        /// <param name="unitPriceYear">Unit price year</param>
        /// <param name="unitPriceMonth">Unit price month</param>
        /// <param name="unitPriceRevision">Unit price revision</param>
        /// <returns>Execution result</returns>
        public int Delete(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
        {
            // Removes every link under the unit price key, across all of its price table
            // standards.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM C_UnitPriceKindsToPriceTables");
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            // All four key parts must match; with no matching rows nothing is deleted and the
            // result is 0.
            sql.Append(" AND UnitPriceRevision = @UnitPriceRevision");

            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };

            // Returns the number of deleted rows, which may be zero or many.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="unitPriceDistrictCode">Unit price district code</param>
        /// <param name="unitPriceYear">Unit price year</param>
        /// <param name="unitPriceMonth">Unit price month</param>
        /// <param name="unitPriceRevision">Unit price revision</param>
        /// <param name="priceTableStandardYear">Price table standard year</param>
        /// <param name="priceTableStandardMonth">Price table standard month</param>
        /// <param name="priceTableStandardRevision">Price table standard revision</param>
        /// <returns>Execution result</returns>
        public int Delete(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision,
            string priceTableStandardYear,
            string priceTableStandardMonth,
            short priceTableStandardRevision)
        {
            // Narrower than the four-argument Delete: only the links under one price table
            // standard of the unit price key are removed.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM C_UnitPriceKindsToPriceTables");
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND UnitPriceRevision = @UnitPriceRevision");
            // Adding the three standard parts limits the delete to one DisplayOrder sequence as
            // Insert numbers it, leaving the other standards' rows and orders untouched.
            sql.Append(" AND PriceTableStandardYear = @PriceTableStandardYear");
            sql.Append(" AND PriceTableStandardMonth = @PriceTableStandardMonth");
            sql.Append(" AND PriceTableStandardRevision = @PriceTableStandardRevision");

            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision,
                PriceTableStandardYear = priceTableStandardYear,
                PriceTableStandardMonth = priceTableStandardMonth,
                PriceTableStandardRevision = priceTableStandardRevision,
            };

            // Returns the number of deleted rows; zero when the key pair has no links.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
