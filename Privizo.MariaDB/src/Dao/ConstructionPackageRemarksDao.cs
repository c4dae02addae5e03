/*
 * Reads and writes the numbered remark lines of M_ConstructionPackageRemarks. Each line is tied to
 * a package header, a package code and a ConstructionPackageRemarksSequence. Select returns a
 * header's remarks for all package codes. Insert has the database assign the next sequence through
 * the private GetQuerySequence subquery, while CopyInsert stores the sequence the caller supplies.
 * Delete clears one package code's remarks, and because every condition is joined by AND, the
 * reversed order of the columns in the WHERE clauses has no effect on which rows match.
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
    /// Only this class's Insert embeds the numbering query, because GetQuerySequence is private
    /// here. The class declares no fields of its own.
    /// </summary>
    public class ConstructionPackageRemarksDao : BaseDao
    {
        public ConstructionPackageRemarksDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 工事パッケージ情報取得
        /// </summary>
        public List<ConstructionPackageRemarksDBEntity> Select(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode)
        {
            // Each alias repeats its column name, so Dapper maps the column to the entity property
            // of the same name. Changing an alias breaks the mapping for that property.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MCPR.ConstructionPackageYear AS ConstructionPackageYear,");
            builder.Append(" MCPR.ConstructionPackageMonth AS ConstructionPackageMonth,");
            builder.Append(" MCPR.ConstructionPackageRevision AS ConstructionPackageRevision,");
            builder.Append(" MCPR.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            builder.Append(" MCPR.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            builder.Append(" MCPR.ConstructionPackageCode AS ConstructionPackageCode,");
            builder.Append(" MCPR.ConstructionPackageRemarksSequence AS ConstructionPackageRemarksSequence,");
            builder.Append(" MCPR.Remarks AS Remarks,");
            builder.Append(" MCPR.Enabled AS Enabled,");
            builder.Append(" MCPR.UpdateUserCode AS UpdateUserCode,");
            builder.Append(" MCPR.UpdateTimestamp AS UpdateTimestamp");
            builder.Append(" FROM M_ConstructionPackageRemarks MCPR");
            builder.Append(" WHERE MCPR.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            builder.Append(" AND MCPR.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            builder.Append(" AND MCPR.ConstructionPackageRevision = @ConstructionPackageRevision");
            builder.Append(" AND MCPR.ConstructionPackageMonth = @ConstructionPackageMonth");
            builder.Append(" AND MCPR.ConstructionPackageYear = @ConstructionPackageYear");
            // Rows are sorted by sequence alone, not by package code first, so remarks of
            // different codes under one header interleave as A1, B1, A2, B2. A caller that needs
            // the rows in order for each code has to group them itself.
            builder.Append(" ORDER BY MCPR.ConstructionPackageRemarksSequence");

            // Only the five header values are bound, so remarks of every package code under the
            // header are returned. An empty result gives an empty list.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            return Connection.Query<ConstructionPackageRemarksDBEntity>(builder.ToString(), param).AsList();
        }

        /// <summary>
        /// 工事パッケージ情報登録
        /// </summary>
        public int Insert(ConstructionPackageRemarksDBEntity entity)
        {
            var sql = new StringBuilder();

            // The values are positional with no column list, so their order must follow the
            // table's column order. The sequence sits in the seventh slot.
            sql.Append("INSERT INTO M_ConstructionPackageRemarks");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            // The embedded subquery numbers the remark within its package code. If remarks 1 and 2
            // already exist, the new row gets 3; if none exist, it gets 1. The subquery's @
            // parameters are filled from the same object as the outer values.
            sql.Append(" (" + GetQuerySequence() + "),");
            sql.Append(" @Remarks,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                entity.ConstructionPackageYear,
                entity.ConstructionPackageMonth,
                entity.ConstructionPackageRevision,
                entity.ConstructionPackageOrdererCategoryCode,
                entity.ConstructionPackageStandardCategoryCode,
                entity.ConstructionPackageCode,
                entity.ConstructionPackageRemarksSequence,
                entity.Remarks,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns 1 when the row is written.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 工事パッケージ情報コピー登録
        /// </summary>
        public int CopyInsert(ConstructionPackageRemarksDBEntity entity)
        {
            // Keeps the caller's ConstructionPackageRemarksSequence. A set of remarks read by
            // Select can therefore be written under other key values with the same numbers and
            // order. Nothing here checks whether a number is already taken.
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageRemarks");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConstructionPackageRemarksSequence,");
            sql.Append(" @Remarks,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                entity.ConstructionPackageYear,
                entity.ConstructionPackageMonth,
                entity.ConstructionPackageRevision,
                entity.ConstructionPackageOrdererCategoryCode,
                entity.ConstructionPackageStandardCategoryCode,
                entity.ConstructionPackageCode,
                entity.ConstructionPackageRemarksSequence,
                entity.Remarks,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns the affected-row count, which is 1 for a successful single-row insert.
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
            string constructionPackageStandardCategoryCode,
            string constructionPackageCode)
        {
            // Removes every remark of one package code under the header and leaves other codes'
            // remarks and their sequences unchanged.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_ConstructionPackageRemarks");
            sql.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                ConstructionPackageCode = constructionPackageCode
            };

            // Returns the number of remarks deleted, which is 0 when the code had none.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 枝番取得
        /// </summary>
        private string GetQuerySequence()
        {
            // Builds only SQL text, which Insert places inside parentheses. MAX + 1 continues
            // after the highest existing number, so gaps left by deleted remarks are not reused:
            // remarks 1 and 3 lead to 4.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            // MAX over no rows is NULL, and NULL + 1 stays NULL. COALESCE turns that case into 1.
            builder.Append(" COALESCE(MAX(MCPR.ConstructionPackageRemarksSequence) + 1, 1) AS ConstructionPackageRemarksSequence");
            builder.Append(" FROM M_ConstructionPackageRemarks MCPR");
            builder.Append(" WHERE MCPR.ConstructionPackageCode = @ConstructionPackageCode");
            builder.Append(" AND MCPR.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            builder.Append(" AND MCPR.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            builder.Append(" AND MCPR.ConstructionPackageRevision = @ConstructionPackageRevision");
            builder.Append(" AND MCPR.ConstructionPackageMonth = @ConstructionPackageMonth");
            builder.Append(" AND MCPR.ConstructionPackageYear = @ConstructionPackageYear");

            return builder.ToString();
        }
    }
}
