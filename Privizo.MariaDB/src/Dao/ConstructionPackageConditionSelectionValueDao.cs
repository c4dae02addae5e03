/*
 * Reads, adds and removes rows of M_ConstructionPackageConditionSelectionValues through Dapper on
 * the base class's MySqlConnection. Each row holds the six-part package key, a condition code, a
 * Node, a SelectionValue, the Enabled flag and update columns. Select returns all rows of one
 * package set, Delete removes one package's rows within a set, Insert writes one row, and
 * BulkInsert writes a list in a single multi-row INSERT. All SQL is built from constant fragments,
 * with values bound as named parameters. Calls share only the connection and need no particular
 * order.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Commons;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// M_工事パッケージ条件選択値テーブルに関するDaoです。
    /// </summary>
    public class ConstructionPackageConditionSelectionValueDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションオブジェクト</param>
        public ConstructionPackageConditionSelectionValueDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 選択します。
        /// </summary>
        /// <param name="constructionPackageYear">工事パッケージ年度</param>
        /// <param name="constructionPackageMonth">工事パッケージ月</param>
        /// <param name="constructionPackageRevision">工事パッケージ版数</param>
        /// <param name="constructionPackageOrdererCategoryCode">工事パッケージ発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">工事パッケージ区分コード</param>
        /// <returns>DBエンティティのリスト</returns>
        public List<ConstructionPackageConditionSelectionValueDBEntity> Select(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode)
        {
            // The query text contains no caller data; the filter values are supplied through the
            // parameter object below.
            var sqlBuilder = new StringBuilder();

            sqlBuilder.Append("SELECT");
            // Every column is aliased to a ConstructionPackageConditionSelectionValueDBEntity
            // property name, which is how Dapper maps the result, so aliases and properties must
            // change together.
            sqlBuilder.Append(" MCPCSV.ConstructionPackageYear AS ConstructionPackageYear,");
            sqlBuilder.Append(" MCPCSV.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sqlBuilder.Append(" MCPCSV.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sqlBuilder.Append(" MCPCSV.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sqlBuilder.Append(" MCPCSV.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sqlBuilder.Append(" MCPCSV.ConstructionPackageCode AS ConstructionPackageCode,");
            sqlBuilder.Append(" MCPCSV.ConditionCode AS ConditionCode,");
            // Node and SelectionValue are read back as stored, and the query does not sort by
            // either.
            sqlBuilder.Append(" MCPCSV.Node AS Node,");
            sqlBuilder.Append(" MCPCSV.SelectionValue AS SelectionValue,");
            sqlBuilder.Append(" MCPCSV.Enabled AS Enabled,");
            sqlBuilder.Append(" MCPCSV.UpdateUserCode AS UpdateUserCode,");
            sqlBuilder.Append(" MCPCSV.UpdateTimestamp AS UpdateTimestamp");
            sqlBuilder.Append(" FROM M_ConstructionPackageConditionSelectionValues MCPCSV");
            // All five set-key parts must match. An empty set returns an empty list, not null.
            sqlBuilder.Append(" WHERE MCPCSV.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sqlBuilder.Append(" AND MCPCSV.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuilder.Append(" AND MCPCSV.ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuilder.Append(" AND MCPCSV.ConstructionPackageMonth = @ConstructionPackageMonth");
            // No ORDER BY is applied, so callers must not depend on the row order.
            sqlBuilder.Append(" AND MCPCSV.ConstructionPackageYear = @ConstructionPackageYear");

            // The property names are the @ placeholder names, and the revision is bound as a
            // short.
            var p = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            // ToList materialises every matching row into the returned List.
            return Connection.Query<ConstructionPackageConditionSelectionValueDBEntity>(sqlBuilder.ToString(), p).ToList();
        }

        /// <summary>
        /// 挿入します。
        /// </summary>
        /// <param name="entity">DBエンティティ</param>
        /// <returns>影響を受けた行数</returns>
        public int Insert(
            ConstructionPackageConditionSelectionValueDBEntity entity)
        {
            // Writes one row through a positional VALUES list with no column names. The 12
            // placeholders must follow the table's column order and count.
            var sqlBuilder = new StringBuilder();

            sqlBuilder.Append("INSERT INTO M_ConstructionPackageConditionSelectionValues");
            sqlBuilder.Append(" VALUES ");
            sqlBuilder.Append("(@ConstructionPackageYear,");
            sqlBuilder.Append(" @ConstructionPackageMonth,");
            sqlBuilder.Append(" @ConstructionPackageRevision,");
            sqlBuilder.Append(" @ConstructionPackageOrdererCategoryCode,");
            sqlBuilder.Append(" @ConstructionPackageStandardCategoryCode,");
            sqlBuilder.Append(" @ConstructionPackageCode,");
            sqlBuilder.Append(" @ConditionCode,");
            // Node and SelectionValue fill the two columns that sit between ConditionCode and
            // Enabled.
            sqlBuilder.Append(" @Node,");
            sqlBuilder.Append(" @SelectionValue,");
            // Enabled is bound directly from the entity here, whereas BulkInsert converts it
            // through QueryHelper.ConvertBoolToInt.
            sqlBuilder.Append(" @Enabled,");
            sqlBuilder.Append(" @UpdateUserCode,");
            sqlBuilder.Append(" @UpdateTimestamp)");

            // Every name here must match a placeholder above; an omitted property leaves its
            // placeholder without a value.
            var p = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageCode = entity.ConstructionPackageCode,
                ConditionCode = entity.ConditionCode,
                Node = entity.Node,
                SelectionValue = entity.SelectionValue,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected row count, 1 for a written row. A database error is raised by
            // the driver rather than returned as 0.
            return Connection.Execute(sqlBuilder.ToString(), p);
        }

        /// <summary>
        /// 一括挿入します。
        /// </summary>
        /// <param name="entityList">DBエンティティのリスト</param>
        ///  <returns>影響を受けた行数</returns>
        public int BulkInsert(List<ConstructionPackageConditionSelectionValueDBEntity> entityList)
        {
            // An empty list returns 0 before any SQL is sent, since VALUES with no tuples is
            // invalid. A null list makes Any throw an ArgumentNullException.
            if (!entityList.Any())
            {
                return 0;
            }

            var sqlBuilder = new StringBuilder();

            // The whole list becomes one statement, so all rows reach the database in a single
            // call.
            sqlBuilder.Append("INSERT INTO M_ConstructionPackageConditionSelectionValues");
            sqlBuilder.Append(" VALUES ");

            // DynamicParameters allows names to be created per row, since the row count is only
            // known at run time.
            var p = new DynamicParameters();
            // A comma and line break precede every tuple except the first, leaving the VALUES list
            // without stray commas.
            var isFirst = true;
            // The index is appended to every parameter name of its row, so no two rows share a
            // name.
            var index = 0;
            foreach (var line in entityList)
            {
                if (!isFirst)
                {
                    sqlBuilder.AppendLine(",");
                }
                // Example with three entities: the suffixes are 0, 1 and 2, giving placeholders
                // such as @Node0, @Node1 and @Node2, and 36 parameters in total.
                var i = index.ToString();
                sqlBuilder.Append("(");
                // The placeholder order is the same as in Insert and must match the table's column
                // order.
                sqlBuilder.Append("  @ConstructionPackageYear" + i);
                sqlBuilder.Append(", @ConstructionPackageMonth" + i);
                sqlBuilder.Append(", @ConstructionPackageRevision" + i);
                sqlBuilder.Append(", @ConstructionPackageOrdererCategoryCode" + i);
                sqlBuilder.Append(", @ConstructionPackageStandardCategoryCode" + i);
                sqlBuilder.Append(", @ConstructionPackageCode" + i);
                sqlBuilder.Append(", @ConditionCode" + i);
                sqlBuilder.Append(", @Node" + i);
                sqlBuilder.Append(", @SelectionValue" + i);
                sqlBuilder.Append(", @Enabled" + i);
                sqlBuilder.Append(", @UpdateUserCode" + i);
                sqlBuilder.Append(", @UpdateTimestamp" + i);
                sqlBuilder.Append(")");
                // Each added name must equal a placeholder above without its @ and with the same
                // suffix, or that placeholder stays unbound.
                p.Add("ConstructionPackageYear" + i, line.ConstructionPackageYear);
                p.Add("ConstructionPackageMonth" + i, line.ConstructionPackageMonth);
                p.Add("ConstructionPackageRevision" + i, line.ConstructionPackageRevision);
                p.Add("ConstructionPackageOrdererCategoryCode" + i, line.ConstructionPackageOrdererCategoryCode);
                p.Add("ConstructionPackageStandardCategoryCode" + i, line.ConstructionPackageStandardCategoryCode);
                p.Add("ConstructionPackageCode" + i, line.ConstructionPackageCode);
                p.Add("ConditionCode" + i, line.ConditionCode);
                p.Add("Node" + i, line.Node);
                p.Add("SelectionValue" + i, line.SelectionValue);
                // Only this bulk path converts Enabled, by passing it through
                // QueryHelper.ConvertBoolToInt.
                p.Add("Enabled" + i, QueryHelper.ConvertBoolToInt(line.Enabled));
                p.Add("UpdateUserCode" + i, line.UpdateUserCode);
                p.Add("UpdateTimestamp" + i, line.UpdateTimestamp);
                // After each row, the next row gets a separator and the next suffix.
                isFirst = false;
                index++;
            }

            // One Execute inserts every tuple and returns the total count the database reports,
            // e.g. 3 for three rows. Size grows with the list: 50 entities give 600 parameters.
            return Connection.Execute(sqlBuilder.ToString(), p);
        }

        /// <summary>
        /// 削除を行います。
        /// </summary>
        /// <param name="constructionPackageYear">工事パッケージ年度</param>
        /// <param name="constructionPackageMonth">工事パッケージ月</param>
        /// <param name="constructionPackageRevision">工事パッケージ版数</param>
        /// <param name="constructionPackageOrdererCategoryCode">工事パッケージ発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">工事パッケージ区分コード</param>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <returns>影響を受けた行数</returns>
        public int Delete(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode,
            string constructionPackageCode)
        {
            // Removes the rows of one package, matched by package code plus the five set-key parts
            // that Select uses. Other packages in the set are not affected.
            var sqlBuilder = new StringBuilder();

            sqlBuilder.Append("DELETE FROM M_ConstructionPackageConditionSelectionValues");
            // The six conditions are combined with AND, so rows are removed only on a full key
            // match.
            sqlBuilder.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");
            sqlBuilder.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sqlBuilder.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuilder.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuilder.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuilder.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");

            // These names must match the six WHERE placeholders, with the revision kept as a
            // short.
            var p = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                ConstructionPackageCode = constructionPackageCode
            };

            // Returns the number of rows removed. When nothing matches, the result is 0 and no
            // error is raised.
            return Connection.Execute(sqlBuilder.ToString(), p);
        }
    }
}
