/*
 * Manages standard categories in M_PriceTableStandardCategories, one level below an orderer
 * category: each row is keyed by price table year, month, revision and orderer category code plus
 * its own standard category code. Select lists the enabled standard categories under one orderer
 * category in display order, and Insert adds one at the end of that list. Delete removes all
 * standard categories under an orderer category in one statement. Each method builds its SQL with
 * a StringBuilder and runs it through Dapper on the base class connection, binding values by name
 * from anonymous objects.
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
    /// <summary>価格表標準区分</summary>
    public class PriceTableStandardCategoryDao : BaseDao
    {
        #region コンストラクタ
        /// <summary>コンストラクタ</summary>
        /// <param name="connection">接続</param>
        public PriceTableStandardCategoryDao(MySqlConnection connection)
            : base(connection) {
        }
        #endregion

        #region パブリック関数
        /// <summary>SELECT</summary>
        /// <param name="priceTableYear">価格表年</param>
        /// <param name="priceTableMonth">価格表月</param>
        /// <param name="priceTableRevision">価格表改訂</param>
        /// <param name="priceTableOrdererCategoryCode">価格表発注者区分コード</param>
        /// <returns>価格表標準区分エンティティのリスト</returns>
        public List<PriceTableStandardCategoryDBEntity> Select(string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode) {
            // Column aliases match the property names of PriceTableStandardCategoryDBEntity so
            // that Dapper can fill each one.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT");
            sqlBuilder.Append(" MPTSC.PriceTableYear AS PriceTableYear,");
            sqlBuilder.Append(" MPTSC.PriceTableMonth AS PriceTableMonth,");
            sqlBuilder.Append(" MPTSC.PriceTableRevision AS PriceTableRevision,");
            sqlBuilder.Append(" MPTSC.PriceTableOrdererCategoryCode AS PriceTableOrdererCategoryCode,");
            sqlBuilder.Append(" MPTSC.PriceTableStandardCategoryCode AS PriceTableStandardCategoryCode,");
            sqlBuilder.Append(" MPTSC.PriceTableStandardCategoryName AS PriceTableStandardCategoryName,");
            sqlBuilder.Append(" MPTSC.DisplayOrder AS DisplayOrder,");
            sqlBuilder.Append(" MPTSC.Enabled AS Enabled,");
            sqlBuilder.Append(" MPTSC.UpdateUserCode AS UpdateUserCode,");
            sqlBuilder.Append(" MPTSC.UpdateTimestamp AS UpdateTimestamp");
            sqlBuilder.Append(" FROM M_PriceTableStandardCategories MPTSC");
            // The four conditions pick one orderer category of one price table. Only enabled rows
            // are returned, sorted by the DisplayOrder that Insert assigns.
            sqlBuilder.Append(" WHERE MPTSC.Enabled = True");
            sqlBuilder.Append(" AND MPTSC.PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode");
            sqlBuilder.Append(" AND MPTSC.PriceTableRevision = @PriceTableRevision");
            sqlBuilder.Append(" AND MPTSC.PriceTableMonth = @PriceTableMonth");
            sqlBuilder.Append(" AND MPTSC.PriceTableYear = @PriceTableYear");
            sqlBuilder.Append(" ORDER BY MPTSC.DisplayOrder");

            var valueObject = new
            {
                PriceTableYear = priceTableYear,
                PriceTableMonth = priceTableMonth,
                PriceTableRevision = priceTableRevision,
                PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode,
            };

            // Returns an empty list, not null, when nothing matches.
            return this.Connection.Query<PriceTableStandardCategoryDBEntity>(sqlBuilder.ToString(), valueObject).ToList();
        }

        /// <summary>INSERT</summary>
        /// <param name="entity">価格表標準区分エンティティ</param>
        /// <returns>影響を受けた行</returns>
        public Int32 Insert(PriceTableStandardCategoryDBEntity entity) {
            // Ten values are bound by position because no column list is given, so they must stay
            // in the table's column order.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("INSERT INTO M_PriceTableStandardCategories");
            sqlBuilder.Append(" VALUES(");
            sqlBuilder.Append(" @PriceTableYear,");
            sqlBuilder.Append(" @PriceTableMonth,");
            sqlBuilder.Append(" @PriceTableRevision,");
            sqlBuilder.Append(" @PriceTableOrdererCategoryCode,");
            sqlBuilder.Append(" @PriceTableStandardCategoryCode,");
            sqlBuilder.Append(" @PriceTableStandardCategoryName,");
            // The display order is scoped to the orderer category as well as to year, month and
            // revision, so each orderer category numbers its standard categories on its own. The
            // value is MAX + 1 over the existing rows, disabled ones included, or 1 via COALESCE
            // when the orderer category has none yet. Existing orders 1 and 3 under one category
            // give 4, even if another category already reaches 10.
            sqlBuilder.Append(" (SELECT");
            sqlBuilder.Append(" COALESCE(MAX(MPTSC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sqlBuilder.Append(" FROM M_PriceTableStandardCategories MPTSC");
            sqlBuilder.Append(" WHERE MPTSC.PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode");
            sqlBuilder.Append(" AND MPTSC.PriceTableRevision = @PriceTableRevision");
            sqlBuilder.Append(" AND MPTSC.PriceTableMonth = @PriceTableMonth");
            sqlBuilder.Append(" AND MPTSC.PriceTableYear = @PriceTableYear),");
            sqlBuilder.Append(" @Enabled,");
            sqlBuilder.Append(" @UpdateUserCode,");
            sqlBuilder.Append(" @UpdateTimestamp)");

            // The entity's DisplayOrder is not sent, since the subquery computes it from the key
            // values bound here.
            var valueObject = new
            {
                entity.PriceTableYear,
                entity.PriceTableMonth,
                entity.PriceTableRevision,
                entity.PriceTableOrdererCategoryCode,
                entity.PriceTableStandardCategoryCode,
                entity.PriceTableStandardCategoryName,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp,
            };

            // Returns the affected row count from Execute.
            return this.Connection.Execute(sqlBuilder.ToString(), valueObject);
        }

        /// <summary>DELETE</summary>
        /// <param name="priceTableYear">価格表年</param>
        /// <param name="priceTableMonth">価格表月</param>
        /// <param name="priceTableRevision">価格表改訂</param>
        /// <param name="priceTableOrdererCategoryCode">価格表発注者区分コード</param>
        /// <returns>影響を受けた行</returns>
        public Int32 Delete(string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode) {
            // Clears all standard categories under one orderer category, whatever their Enabled
            // flag, and returns the number of rows removed; other orderer categories of the same
            // price table are left untouched.
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("DELETE FROM M_PriceTableStandardCategories");
            sqlBuilder.Append(" WHERE PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode");
            sqlBuilder.Append(" AND PriceTableRevision = @PriceTableRevision");
            sqlBuilder.Append(" AND PriceTableMonth = @PriceTableMonth");
            sqlBuilder.Append(" AND PriceTableYear = @PriceTableYear");

            var valueObject = new
            {
                PriceTableYear = priceTableYear,
                PriceTableMonth = priceTableMonth,
                PriceTableRevision = priceTableRevision,
                PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode,
            };

            return this.Connection.Execute(sqlBuilder.ToString(), valueObject);
        }
        #endregion
    }
}
