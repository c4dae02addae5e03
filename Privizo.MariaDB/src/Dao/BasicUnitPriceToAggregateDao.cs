/*
 * Reads, adds and removes C_BasicUnitPricesToAggregates rows, each linking a year, month, revision
 * and unit-price category code to an aggregate category code with a default setting and a display
 * order. Select returns a key's links sorted by DisplayOrder. Insert places a new link at the end
 * of that order by computing the next DisplayOrder inside its own statement. Delete clears every
 * link for a key. All three run through Dapper on the connection held by BaseDao.
 */
using System.Collections.Generic;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 基礎物件単価別積上情報
    /// </summary>
    public sealed class BasicUnitPriceToAggregateDao : BaseDao
    {
        public BasicUnitPriceToAggregateDao(MySqlConnection connection) : base(connection) { }

        #region Select
        /// <summary>
        /// Returns the links for the key in ascending DisplayOrder. Dapper's Query buffers by
        /// default, so all rows have already been read when this method returns. When no rows
        /// match, the result is an empty sequence.
        /// </summary>
        public IEnumerable<BasicUnitPriceToAggregateDBEntity> Select(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode)
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" CBUPTA.BasicUnitPriceYear AS BasicUnitPriceYear,");
            sqlBuilder.Append(" CBUPTA.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            sqlBuilder.Append(" CBUPTA.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            sqlBuilder.Append(" CBUPTA.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            sqlBuilder.Append(" CBUPTA.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sqlBuilder.Append(" CBUPTA.DefaultSetting AS DefaultSetting,");
            sqlBuilder.Append(" CBUPTA.DisplayOrder AS DisplayOrder");
            sqlBuilder.Append(" FROM C_BasicUnitPricesToAggregates CBUPTA");
            sqlBuilder.Append(" WHERE CBUPTA.BasicUnitPriceYear = @BasicUnitPriceYear");
            sqlBuilder.Append(" AND CBUPTA.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sqlBuilder.Append(" AND CBUPTA.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sqlBuilder.Append(" AND CBUPTA.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            // The sort is what lets callers treat the result as a display list, and Insert keeps
            // it meaningful by always adding past the current maximum.
            sqlBuilder.Append(" ORDER BY CBUPTA.DisplayOrder");

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };

            return Connection.Query<BasicUnitPriceToAggregateDBEntity>(sqlBuilder.ToString(), param);
        }
        #endregion

        #region Insert
        /// <summary>
        /// Inserts one link and returns the affected-row count. The stored DisplayOrder is computed
        /// by the subquery, so any DisplayOrder value on the entity is not used.
        /// </summary>
        public int Insert(BasicUnitPriceToAggregateDBEntity entity)
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("INSERT INTO C_BasicUnitPricesToAggregates"); ;
            // There is no column list, so the seven values are matched by position to the table's
            // column order, with the computed DisplayOrder last.
            sqlBuilder.Append(" VALUES(");
            sqlBuilder.Append(" @BasicUnitPriceYear,");
            sqlBuilder.Append(" @BasicUnitPriceMonth,");
            sqlBuilder.Append(" @BasicUnitPriceRevision,");
            sqlBuilder.Append(" @BasicUnitPriceCategoryCode,");
            sqlBuilder.Append(" @BasicUnitPriceAggregateCategoryCode,");
            sqlBuilder.Append(" @DefaultSetting,");
            sqlBuilder.Append(" (SELECT");
            // The new DisplayOrder is one more than the highest already stored for the same key.
            // For example, existing orders 1, 2 and 5 give 6. With no rows for the key, MAX
            // returns NULL, NULL + 1 is NULL, and COALESCE turns the result into 1.
            sqlBuilder.Append(" COALESCE(MAX(CBUPTA.DisplayOrder) + 1, 1) AS DisplayOrder");
            sqlBuilder.Append(" FROM C_BasicUnitPricesToAggregates CBUPTA");
            sqlBuilder.Append(" WHERE CBUPTA.BasicUnitPriceYear = @BasicUnitPriceYear");
            sqlBuilder.Append(" AND CBUPTA.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sqlBuilder.Append(" AND CBUPTA.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sqlBuilder.Append(" AND CBUPTA.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode)");
            sqlBuilder.Append(" )");

            // Only six values are bound. DisplayOrder is missing because the subquery supplies it,
            // reusing the same four key parameters as the inserted row.
            var param = new
            {
                BasicUnitPriceYear = entity.BasicUnitPriceYear,
                BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
                BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
                BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
                BasicUnitPriceAggregateCategoryCode = entity.BasicUnitPriceAggregateCategoryCode,
                DefaultSetting = entity.DefaultSetting
            };

            return Connection.Execute(sqlBuilder.ToString(), param);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletes every link for the four key values and returns the number removed, or 0 when
        /// none match. A later Insert for that key then starts again at DisplayOrder 1.
        /// </summary>
        public int Delete(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode)
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("DELETE FROM C_BasicUnitPricesToAggregates");
            sqlBuilder.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
            sqlBuilder.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sqlBuilder.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sqlBuilder.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };

            return Connection.Execute(sqlBuilder.ToString(), param);
        }
        #endregion
    }
}
