/*
 * Maintains the numbered condition detail rows of M_ConstructionPackagePDFConditionDetails. Each
 * row sits under a package header and a package code and is told apart by ConditionSequence.
 * Select lists the rows by package code and then by sequence. Insert adds a row and has the
 * database number it by embedding the SQL from GetQuerySequence as a subquery, while CopyInsert
 * stores the sequence the caller supplies. The embedded subquery reuses the outer statement's
 * parameter names, so one parameter object feeds both, and Delete removes every sequence of one
 * package code at once.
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
    /// Declares no fields of its own. Each method takes its inputs as arguments and runs one
    /// statement on the inherited Connection.
    /// </summary>
    public class ConstructionPackagePDFConditionDetailDao : BaseDao
    {
        public ConstructionPackagePDFConditionDetailDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 工事パッケージ一覧 検索
        /// </summary>
        /// <returns></returns>
        public List<ConstructionPackagePDFConditionDetailDBEntity> Select(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode)
        {
            // Sorting by package code and then ConditionSequence returns each code's conditions in
            // order, for example A 1, A 2, B 1. A caller walking the list therefore sees one
            // package's conditions together.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MCPPCD.ConstructionPackageYear,");
            builder.Append(" MCPPCD.ConstructionPackageMonth,");
            builder.Append(" MCPPCD.ConstructionPackageRevision,");
            builder.Append(" MCPPCD.ConstructionPackageOrdererCategoryCode,");
            builder.Append(" MCPPCD.ConstructionPackageStandardCategoryCode,");
            builder.Append(" MCPPCD.ConstructionPackageCode,");
            builder.Append(" MCPPCD.ConditionSequence,");
            builder.Append(" MCPPCD.ConditionCode,");
            builder.Append(" MCPPCD.ConditionItemCode,");
            builder.Append(" MCPPCD.ConditionTitleRegex,");
            builder.Append(" MCPPCD.Enabled,");
            builder.Append(" MCPPCD.UpdateUserCode,");
            builder.Append(" MCPPCD.UpdateTimestamp");
            builder.Append(" FROM M_ConstructionPackagePDFConditionDetails MCPPCD");
            builder.Append(" WHERE MCPPCD.ConstructionPackageYear = @ConstructionPackageYear");
            builder.Append(" AND MCPPCD.ConstructionPackageMonth = @ConstructionPackageMonth");
            builder.Append(" AND MCPPCD.ConstructionPackageRevision = @ConstructionPackageRevision");
            builder.Append(" AND MCPPCD.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            builder.Append(" AND MCPPCD.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            builder.Append(" ORDER BY MCPPCD.ConstructionPackageCode, MCPPCD.ConditionSequence");

            // Only the five header values are bound. ConstructionPackageCode is not a filter here,
            // so rows of every code under the header come back.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            return Connection.Query<ConstructionPackagePDFConditionDetailDBEntity>(builder.ToString(), param).ToList();
        }

        /// <summary>
        /// 工事パッケージ一覧 新規作成
        /// </summary>
        public int Insert(ConstructionPackagePDFConditionDetailDBEntity entity)
        {
            // The values are positional with no column list, so their order must follow the
            // table's column order. The seventh slot is the sequence column.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackagePDFConditionDetails");
            sql.Append(" VALUES (");
            sql.Append(" @ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            // The sequence comes from a subquery over the same table, limited to the six key
            // values bound below. If sequences 1, 2 and 3 already exist for that code, MAX gives 3
            // and the new row gets 4. If there are none, MAX is NULL, NULL + 1 stays NULL, and
            // COALESCE gives 1. Gaps are never refilled: after 2 is deleted from 1, 2 and 3, the
            // next row still gets 4.
            sql.Append($" ({GetQuerySequence()}),");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @ConditionTitleRegex,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // The subquery's @ parameters have the same names as the outer VALUES, so these
            // properties feed both. The key values decide both where the row is stored and which
            // run of numbers it continues.
            var param = new
            {
                entity.ConstructionPackageYear,
                entity.ConstructionPackageMonth,
                entity.ConstructionPackageRevision,
                entity.ConstructionPackageOrdererCategoryCode,
                entity.ConstructionPackageStandardCategoryCode,
                entity.ConstructionPackageCode,
                entity.ConditionSequence,
                entity.ConditionCode,
                entity.ConditionItemCode,
                entity.ConditionTitleRegex,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns the affected-row count, which is 1 when the single row is written.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 工事パッケージ一覧 新規作成
        /// </summary>
        public int CopyInsert(ConstructionPackagePDFConditionDetailDBEntity entity)
        {
            // Uses the same positional layout as Insert, but the seventh value is
            // @ConditionSequence taken from the entity. Numbering such as 1, 2, 5 is therefore
            // stored exactly as given rather than continuing from MAX + 1. The caller picks the
            // number, and nothing here checks it against existing rows.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackagePDFConditionDetails");
            sql.Append(" VALUES (");
            sql.Append(" @ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConditionSequence,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @ConditionTitleRegex,");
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
                entity.ConditionSequence,
                entity.ConditionCode,
                entity.ConditionItemCode,
                entity.ConditionTitleRegex,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns 1 when the row is written.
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
            // All six key columns must match, so every sequence of one package code is removed
            // together. Other codes under the same header keep their rows.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_ConstructionPackagePDFConditionDetails");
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

            // Returns the number of rows deleted, which is 0 when the package code had no
            // conditions.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 枝番取得
        /// </summary>
        public static string GetQuerySequence()
        {
            // Returns SQL text only, not a number. The text contains six @ parameters that the
            // statement embedding it must bind. Insert wraps it in parentheses so that it runs as
            // a scalar subquery. Because the method is static, it can be called without an
            // instance.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" COALESCE(MAX(MCPPCD.ConditionSequence) + 1 , 1) AS ConditionSequence");
            builder.Append(" FROM M_ConstructionPackagePDFConditionDetails MCPPCD");
            builder.Append(" WHERE MCPPCD.ConstructionPackageYear = @ConstructionPackageYear");
            builder.Append(" AND MCPPCD.ConstructionPackageMonth = @ConstructionPackageMonth");
            builder.Append(" AND MCPPCD.ConstructionPackageRevision = @ConstructionPackageRevision");
            builder.Append(" AND MCPPCD.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            builder.Append(" AND MCPPCD.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            // Including ConstructionPackageCode keeps the numbering separate for each code, so
            // codes A and B under one header can each have a sequence 1.
            builder.Append(" AND MCPPCD.ConstructionPackageCode = @ConstructionPackageCode");

            return builder.ToString();
        }
    }
}
