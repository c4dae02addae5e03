/*
 * Manages the orderer categories of one price table, stored in M_PriceTableOrdererCategories and
 * keyed by price table year, month and revision plus a category code. The list Select returns the
 * enabled categories of a price table in display order, and the keyed Select returns one enabled
 * category or null. Insert appends a category after those already present, and Delete clears every
 * category of a price table at once. Insert works out the display order in SQL, so where a new
 * category lands depends on the rows already stored for that price table. SQL text is built with a
 * StringBuilder and run through Dapper on the base class connection.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>価格表発注者区分</summary>
    public class PriceTableOrdererCategoryDao : BaseDao
    {
        #region コンストラクタ
        /// <summary>コンストラクタ</summary>
        /// <param name="connection">接続</param>
        public PriceTableOrdererCategoryDao(MySqlConnection connection)
            : base(connection) {
        }
        #endregion

        #region パブリック関数
        /// <summary>SELECT</summary>
        /// <param name="priceTableYear">価格表年</param>
        /// <param name="priceTableMonth">価格表月</param>
        /// <param name="priceTableRevision">価格表改訂</param>
        /// <returns>価格表発注者区分エンティティのリスト</returns>
        public List<PriceTableOrdererCategoryDBEntity> Select(string priceTableYear, string priceTableMonth, short priceTableRevision) {
            // Aliases equal the property names of PriceTableOrdererCategoryDBEntity, so Dapper
            // maps each column by name.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MPTOC.PriceTableYear AS PriceTableYear,");
            sqlBuilder.Append(" MPTOC.PriceTableMonth AS PriceTableMonth,");
            sqlBuilder.Append(" MPTOC.PriceTableRevision AS PriceTableRevision,");
            sqlBuilder.Append(" MPTOC.PriceTableOrdererCategoryCode AS PriceTableOrdererCategoryCode,");
            sqlBuilder.Append(" MPTOC.PriceTableOrdererCategoryName AS PriceTableOrdererCategoryName,");
            sqlBuilder.Append(" MPTOC.DisplayOrder AS DisplayOrder,");
            sqlBuilder.Append(" MPTOC.Enabled AS Enabled,");
            sqlBuilder.Append(" MPTOC.UpdateUserCode AS UpdateUserCode,");
            sqlBuilder.Append(" MPTOC.UpdateTimestamp AS UpdateTimestamp");
            sqlBuilder.Append(" FROM M_PriceTableOrdererCategories MPTOC");
            // Only enabled categories are listed, and sorting by DisplayOrder gives the sequence
            // assigned by Insert; rows sharing a DisplayOrder have no defined order among
            // themselves.
            sqlBuilder.Append(" WHERE MPTOC.Enabled = True");
            sqlBuilder.Append(" AND MPTOC.PriceTableRevision = @PriceTableRevision");
            sqlBuilder.Append(" AND MPTOC.PriceTableMonth = @PriceTableMonth");
            sqlBuilder.Append(" AND MPTOC.PriceTableYear = @PriceTableYear");
            sqlBuilder.Append(" ORDER BY MPTOC.DisplayOrder");

            var valueObject = new
            {
                PriceTableYear = priceTableYear,
                PriceTableMonth = priceTableMonth,
                PriceTableRevision = priceTableRevision,
            };

            // ToList collects the rows into a list before returning, giving an empty list rather
            // than null when the price table has no enabled categories.
            return this.Connection.Query<PriceTableOrdererCategoryDBEntity>(sqlBuilder.ToString(), valueObject).ToList();
        }

        /// <summary>SELECT</summary>
        /// <param name="priceTableYear">価格表年</param>
        /// <param name="priceTableMonth">価格表月</param>
        /// <param name="priceTableRevision">価格表改訂</param>
        /// <param name="priceTableOrdererCategoryCode">価格表発注者区分コード</param>
        /// <returns>価格表発注者区分エンティティ</returns>
        public PriceTableOrdererCategoryDBEntity Select(
                            string priceTableYear,
                            string priceTableMonth,
                            short priceTableRevision,
                            string priceTableOrdererCategoryCode) {
            // Narrows the list query to one category code and has no ORDER BY, since a single row
            // is expected.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MPTOC.PriceTableYear AS PriceTableYear,");
            sqlBuilder.Append(" MPTOC.PriceTableMonth AS PriceTableMonth,");
            sqlBuilder.Append(" MPTOC.PriceTableRevision AS PriceTableRevision,");
            sqlBuilder.Append(" MPTOC.PriceTableOrdererCategoryCode AS PriceTableOrdererCategoryCode,");
            sqlBuilder.Append(" MPTOC.PriceTableOrdererCategoryName AS PriceTableOrdererCategoryName,");
            sqlBuilder.Append(" MPTOC.DisplayOrder AS DisplayOrder,");
            sqlBuilder.Append(" MPTOC.Enabled AS Enabled,");
            sqlBuilder.Append(" MPTOC.UpdateUserCode AS UpdateUserCode,");
            sqlBuilder.Append(" MPTOC.UpdateTimestamp AS UpdateTimestamp");
            sqlBuilder.Append(" FROM M_PriceTableOrdererCategories MPTOC");
            sqlBuilder.Append(" WHERE MPTOC.Enabled = True");
            sqlBuilder.Append(" AND MPTOC.PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode");
            sqlBuilder.Append(" AND MPTOC.PriceTableRevision = @PriceTableRevision");
            sqlBuilder.Append(" AND MPTOC.PriceTableMonth = @PriceTableMonth");
            sqlBuilder.Append(" AND MPTOC.PriceTableYear = @PriceTableYear");

            var valueObject = new
            {
                PriceTableYear = priceTableYear,
                PriceTableMonth = priceTableMonth,
                PriceTableRevision = priceTableRevision,
                PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode,
            };

            // A single match is returned, while zero rows or more than one row give null, so the
            // caller cannot tell a missing category from a duplicated key.
            var result = this.Connection.Query<PriceTableOrdererCategoryDBEntity>(sqlBuilder.ToString(), valueObject);
            return result.Count() == 1 ? result.ElementAt(0) : null;
        }

        /// <summary>INSERT</summary>
        /// <param name="entity">価格表発注者区分エンティティ</param>
        /// <returns>影響を受けた行</returns>
        public Int32 Insert(PriceTableOrdererCategoryDBEntity entity) {
            // VALUES without a column list binds by position, so the nine values must follow the
            // column order of M_PriceTableOrdererCategories.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("INSERT INTO M_PriceTableOrdererCategories");
            sqlBuilder.Append(" VALUES(");
            sqlBuilder.Append(" @PriceTableYear,");
            sqlBuilder.Append(" @PriceTableMonth,");
            sqlBuilder.Append(" @PriceTableRevision,");
            sqlBuilder.Append(" @PriceTableOrdererCategoryCode,");
            sqlBuilder.Append(" @PriceTableOrdererCategoryName,");
            // DisplayOrder is not taken from the entity but computed as one more than the highest
            // DisplayOrder for the same year, month and revision, disabled rows included. When no
            // such row exists, MAX yields NULL and COALESCE turns it into 1. For example, existing
            // orders 1, 2 and 5 give 6, and the first category of a new price table gets 1.
            sqlBuilder.Append(" (SELECT");
            sqlBuilder.Append(" COALESCE(MAX(MPTOC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sqlBuilder.Append(" FROM M_PriceTableOrdererCategories MPTOC");
            sqlBuilder.Append(" WHERE MPTOC.PriceTableRevision = @PriceTableRevision");
            sqlBuilder.Append(" AND MPTOC.PriceTableMonth = @PriceTableMonth");
            sqlBuilder.Append(" AND MPTOC.PriceTableYear = @PriceTableYear),");
            sqlBuilder.Append(" @Enabled,");
            sqlBuilder.Append(" @UpdateUserCode,");
            sqlBuilder.Append(" @UpdateTimestamp)");

            // DisplayOrder is left out because the subquery supplies it. The year, month and
            // revision bound here are used both as column values and as the subquery's filter.
            var valueObject = new
            {
                entity.PriceTableYear,
                entity.PriceTableMonth,
                entity.PriceTableRevision,
                entity.PriceTableOrdererCategoryCode,
                entity.PriceTableOrdererCategoryName,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns the affected row count reported by Execute, which is 1 when the single row
            // is inserted.
            return this.Connection.Execute(sqlBuilder.ToString(), valueObject);
        }

        /// <summary>DELETE</summary>
        /// <param name="priceTableYear">価格表年</param>
        /// <param name="priceTableMonth">価格表月</param>
        /// <param name="priceTableRevision">価格表改訂</param>
        /// <returns>影響を受けた行</returns>
        public Int32 Delete(string priceTableYear, string priceTableMonth, short priceTableRevision) {
            // Removes every category of the price table, enabled or not, and returns how many rows
            // were removed; 0 means the price table had no categories.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("DELETE FROM M_PriceTableOrdererCategories");
            sqlBuilder.Append(" WHERE PriceTableRevision = @PriceTableRevision");
            sqlBuilder.Append(" AND PriceTableMonth = @PriceTableMonth");
            sqlBuilder.Append(" AND PriceTableYear = @PriceTableYear");

            var valueObject = new
            {
                PriceTableYear = priceTableYear,
                PriceTableMonth = priceTableMonth,
                PriceTableRevision = priceTableRevision,
            };

            return this.Connection.Execute(sqlBuilder.ToString(), valueObject);
        }
        #endregion
    }
}
