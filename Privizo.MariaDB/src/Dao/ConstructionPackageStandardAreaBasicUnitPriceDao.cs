/*
 * Handles the unit price rows of M_ConstructionPackageStandardAreaBasicUnitPrices. Each row is
 * keyed by a package header (year, month, revision, orderer category and standard category) plus
 * StandardAreaBasicUnitPriceCode. Select and Delete filter on the header alone, so one call reads
 * or removes every price code of that header. Insert writes one row whose values, including the
 * price code, all come from the caller. All three methods bind their @ parameters by name through
 * Dapper on the inherited connection.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// Declares no fields of its own. Each method runs a single statement on the inherited
    /// Connection.
    /// </summary>
    public class ConstructionPackageStandardAreaBasicUnitPriceDao : BaseDao
    {
        public ConstructionPackageStandardAreaBasicUnitPriceDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 工事パッケージ情報取得
        /// </summary>
        public IEnumerable<ConstructionPackageStandardAreaBasicUnitPriceDBEntity> Select(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode)
        {
            // There is no ORDER BY, so rows come back in whatever order the database returns them.
            // A caller that needs a fixed order by price code has to sort them itself.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" ConstructionPackageYear,");
            builder.Append(" ConstructionPackageMonth,");
            builder.Append(" ConstructionPackageRevision,");
            builder.Append(" ConstructionPackageOrdererCategoryCode,");
            builder.Append(" ConstructionPackageStandardCategoryCode,");
            builder.Append(" StandardAreaBasicUnitPriceCode,");
            builder.Append(" StandardAreaBasicUnitPrice,");
            builder.Append(" Enabled,");
            builder.Append(" UpdateUserCode,");
            builder.Append(" UpdateTimestamp");
            builder.Append(" FROM M_ConstructionPackageStandardAreaBasicUnitPrices");
            builder.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            builder.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            builder.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            builder.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            builder.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");

            // Only the header values are bound. The price code is not a filter, so all price codes
            // of the header are returned.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            // Returns Dapper's result as an IEnumerable rather than converting it to a list. With
            // Dapper's default buffering, the rows have already been read by the time it returns.
            return Connection.Query<ConstructionPackageStandardAreaBasicUnitPriceDBEntity>(builder.ToString(), param);
        }

        /// <summary>
        /// 工事パッケージ情報登録
        /// </summary>
        public int Insert(ConstructionPackageStandardAreaBasicUnitPriceDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackageStandardAreaBasicUnitPrices");
            // There is no column list, so the ten values are matched to the table's columns by
            // position. The table's column order and this list must change together.
            sql.Append(" VALUES(");
            sql.Append(" @ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @StandardAreaBasicUnitPriceCode,");
            sql.Append(" @StandardAreaBasicUnitPrice,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Every value comes from the entity, including StandardAreaBasicUnitPriceCode. Nothing
            // is generated by the database in this statement.
            var param = new
            {
                entity.ConstructionPackageYear,
                entity.ConstructionPackageMonth,
                entity.ConstructionPackageRevision,
                entity.ConstructionPackageOrdererCategoryCode,
                entity.ConstructionPackageStandardCategoryCode,
                entity.StandardAreaBasicUnitPriceCode,
                entity.StandardAreaBasicUnitPrice,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns the affected-row count, which is 1 when the row is written.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 工事パッケージ情報削除
        /// </summary>
        public int Delete(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode)
        {
            // There is no price-code filter, so this deletes every unit price of the header in one
            // statement. For example, three price codes under a header return 3.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_ConstructionPackageStandardAreaBasicUnitPrices");
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            // Returns the number of deleted rows, which is 0 when the header had no prices.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
