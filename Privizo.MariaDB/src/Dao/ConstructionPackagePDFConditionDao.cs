/*
 * Reads, adds and removes rows of M_ConstructionPackagePDFConditions through Dapper on the MySQL
 * connection handed to the base class. Each method builds its SQL text with named @ parameters and
 * binds them from an anonymous object whose property names must match those parameters exactly.
 * Select filters on the five header columns: year, month, revision, orderer category and standard
 * category. Delete also filters on ConstructionPackageCode, and Insert writes one complete row.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// Declares no fields of its own, so every call is independent and runs a single statement on
    /// the inherited Connection.
    /// </summary>
    public class ConstructionPackagePDFConditionDao : BaseDao
    {
        public ConstructionPackagePDFConditionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 工事パッケージ一覧 検索
        /// </summary>
        /// <returns></returns>
        public List<ConstructionPackagePDFConditionDBEntity> Select(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode)
        {
            // Returns every condition row under the five-part header, sorted by
            // ConstructionPackageCode, so rows for one code arrive together. When nothing matches,
            // the result is an empty list rather than null.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MCPPC.ConstructionPackageYear,");
            builder.Append(" MCPPC.ConstructionPackageMonth,");
            builder.Append(" MCPPC.ConstructionPackageRevision,");
            builder.Append(" MCPPC.ConstructionPackageOrdererCategoryCode,");
            builder.Append(" MCPPC.ConstructionPackageStandardCategoryCode,");
            builder.Append(" MCPPC.ConstructionPackageCode,");
            builder.Append(" MCPPC.UpdateDate,");
            builder.Append(" MCPPC.Enabled,");
            builder.Append(" MCPPC.UpdateUserCode,");
            builder.Append(" MCPPC.UpdateTimestamp");
            builder.Append(" FROM M_ConstructionPackagePDFConditions MCPPC");
            builder.Append(" WHERE MCPPC.ConstructionPackageYear = @ConstructionPackageYear");
            builder.Append(" AND MCPPC.ConstructionPackageMonth = @ConstructionPackageMonth");
            builder.Append(" AND MCPPC.ConstructionPackageRevision = @ConstructionPackageRevision");
            builder.Append(" AND MCPPC.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            builder.Append(" AND MCPPC.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            builder.Append(" ORDER BY MCPPC.ConstructionPackageCode");

            // Dapper binds each property to the @ name that matches it. Renaming a property
            // without changing the SQL leaves that parameter unbound, and the statement fails at
            // run time.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            return Connection.Query<ConstructionPackagePDFConditionDBEntity>(builder.ToString(), param).ToList();
        }

        /// <summary>
        /// 工事パッケージ一覧 新規
        /// </summary>
        public int Insert(ConstructionPackagePDFConditionDBEntity entity)
        {
            // There is no column list, so the ten values go into the table's columns by position.
            // Adding, removing or reordering a table column breaks this statement until this list
            // is changed to match.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackagePDFConditions");
            sql.Append(" VALUES (");
            sql.Append(" @ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @UpdateDate,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp) ");

            var param = new
            {
                entity.ConstructionPackageYear,
                entity.ConstructionPackageMonth,
                entity.ConstructionPackageRevision,
                entity.ConstructionPackageOrdererCategoryCode,
                entity.ConstructionPackageStandardCategoryCode,
                entity.ConstructionPackageCode,
                entity.UpdateDate,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Execute returns the number of affected rows, which is 1 when this single-row insert
            // succeeds. If the database rejects the row, the driver raises an exception instead of
            // returning 0.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 工事パッケージ一覧 削除
        /// </summary>
        public int Delete(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode,
            string constructionPackageCode)
        {
            // All six key columns must match, so only rows of the given package code under the
            // given header are removed. Other package codes under the same header are left as they
            // are.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_ConstructionPackagePDFConditions");
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                ConstructionPackageCode = constructionPackageCode
            };

            // Returns how many rows were deleted, or 0 when none matched, so a caller can tell a
            // missing row from a removed one.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
