/*
 * Reads, adds and removes rows of M_YardstickUnitPriceTableConstitutions through Dapper over a
 * MySqlConnection, passing every value as a named parameter. Select returns every row of one set
 * keyed by year, month, revision, orderer category code and standard category code. Delete removes
 * the rows of a single YardstickCode within such a set. The three insert methods differ in how
 * DisplayOrder is set: Insert computes the next position in the database, while CopyInsert and
 * BulkInsert store the entity's own DisplayOrder. BulkInsert sends all of its entities in one
 * multi-row INSERT through a single Execute call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 仕様内訳表構成テーブル用Daoクラス。 
    /// </summary>
    public class YardstickUnitPriceTableConstitutionDao : BaseDao
    {
        /// <summary>
        /// The connection is handed to the base class, and the statements below run through its
        /// Connection member, which is not opened or closed here.
        /// </summary>
        public YardstickUnitPriceTableConstitutionDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 仕様内訳表構成を全件取得する。
        /// </summary>
        /// <param name="yardstickYear">仕様年</param>
        /// <param name="yardstickMonth">仕様月</param>
        /// <param name="yardstickRevision">仕様改訂番号</param>
        /// <param name="yardstickOrdererCategoryCode">仕様発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">仕様基準区分コード</param>
        /// <returns>仕様内訳表構成リスト</returns>
        public List<YardstickUnitPriceTableConstitutionDBEntity> Select(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // The 22 columns are aliased to the property names of
            // YardstickUnitPriceTableConstitutionDBEntity so that Dapper maps them by name. A
            // column with no matching property is skipped, leaving that property at its default.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MYUPTC.YardstickYear AS YardstickYear,");
            sql.Append(" MYUPTC.YardstickMonth AS YardstickMonth,");
            sql.Append(" MYUPTC.YardstickRevision AS YardstickRevision,");
            sql.Append(" MYUPTC.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sql.Append(" MYUPTC.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sql.Append(" MYUPTC.YardstickCode AS YardstickCode,");
            sql.Append(" MYUPTC.ConstitutionSequence AS ConstitutionSequence,");
            sql.Append(" MYUPTC.ConstitutionName AS ConstitutionName,");
            sql.Append(" MYUPTC.ConstitutionStandardName AS ConstitutionStandardName,");
            sql.Append(" MYUPTC.Unit AS Unit,");
            sql.Append(" MYUPTC.Quantity AS Quantity,");
            sql.Append(" MYUPTC.Summary AS Summary,");
            // ReferenceType and the formula columns are returned as stored; this class does not
            // evaluate or check them.
            sql.Append(" MYUPTC.ReferenceType AS ReferenceType,");
            sql.Append(" MYUPTC.ReferenceCodeFormula AS ReferenceCodeFormula,");
            sql.Append(" MYUPTC.ConstitutionNameFormula AS ConstitutionNameFormula,");
            sql.Append(" MYUPTC.ConstitutionStandardNameFormula AS ConstitutionStandardNameFormula,");
            sql.Append(" MYUPTC.UnitFormula AS UnitFormula,");
            sql.Append(" MYUPTC.HiddenFormula AS HiddenFormula,");
            sql.Append(" MYUPTC.DisplayOrder AS DisplayOrder,");
            sql.Append(" MYUPTC.Enabled AS Enabled,");
            sql.Append(" MYUPTC.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MYUPTC.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_YardstickUnitPriceTableConstitutions MYUPTC");
            // All five set values must match, and every YardstickCode of the set is returned.
            // Enabled is not filtered, and there is no ORDER BY, so callers needing DisplayOrder
            // order must sort the list themselves.
            sql.Append(" WHERE MYUPTC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND MYUPTC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND MYUPTC.YardstickRevision = @YardstickRevision");
            sql.Append(" AND MYUPTC.YardstickMonth = @YardstickMonth");
            sql.Append(" AND MYUPTC.YardstickYear = @YardstickYear");

            // Dapper binds these properties to the @ placeholders by name, so the names must stay
            // identical.
            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };

            // An empty list, not null, comes back when no rows match.
            return Connection.Query<YardstickUnitPriceTableConstitutionDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 仕様内訳表構成を登録する。
        /// </summary>
        /// <param name="entity">仕様内訳表構成</param>
        /// <returns>成功件数</returns>
        public int Insert(YardstickUnitPriceTableConstitutionDBEntity entity)
        {
            // Without a column list, the 22 values fill the table's columns by position, in the
            // same sequence Select lists its columns. Adding or reordering a table column requires
            // changing this list.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickUnitPriceTableConstitutions");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ConstitutionName,");
            sql.Append(" @ConstitutionStandardName,");
            sql.Append(" @Unit,");
            sql.Append(" @Quantity,");
            sql.Append(" @Summary,");
            sql.Append(" @ReferenceType,");
            sql.Append(" @ReferenceCodeFormula,");
            sql.Append(" @ConstitutionNameFormula,");
            sql.Append(" @ConstitutionStandardNameFormula,");
            sql.Append(" @UnitFormula,");
            sql.Append(" @HiddenFormula,");
            // DisplayOrder is computed in the database rather than taken from the entity. It is
            // one more than the highest existing value for the same code, so orders 1, 2 and 5
            // give 6. When no row exists, MAX yields NULL and COALESCE turns NULL + 1 into 1.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MYUPTC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_YardstickUnitPriceTableConstitutions MYUPTC");
            // The subquery matches all six keys, including YardstickCode. Numbering is therefore
            // per code within a set, and rows of other codes do not raise it.
            sql.Append(" WHERE MYUPTC.YardstickCode = @YardstickCode");
            sql.Append(" AND MYUPTC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND MYUPTC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND MYUPTC.YardstickRevision = @YardstickRevision");
            sql.Append(" AND MYUPTC.YardstickMonth = @YardstickMonth");
            sql.Append(" AND MYUPTC.YardstickYear = @YardstickYear),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // The entity's own DisplayOrder plays no part in this statement, and the entity is not
            // updated afterwards. It may therefore differ from the stored value. The return value
            // is the affected row count.
            return Connection.Execute(sql.ToString(), entity);
        }

        /// <summary>
        /// 仕様内訳表構成をコピー登録する。
        /// </summary>
        /// <param name="entity">仕様内訳表構成</param>
        /// <returns>成功件数</returns>
        public int CopyInsert(YardstickUnitPriceTableConstitutionDBEntity entity)
        {
            // This is identical to Insert except that DisplayOrder comes from the entity, so rows
            // copied from another set keep their original positions.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickUnitPriceTableConstitutions");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ConstitutionName,");
            sql.Append(" @ConstitutionStandardName,");
            sql.Append(" @Unit,");
            sql.Append(" @Quantity,");
            sql.Append(" @Summary,");
            sql.Append(" @ReferenceType,");
            sql.Append(" @ReferenceCodeFormula,");
            sql.Append(" @ConstitutionNameFormula,");
            sql.Append(" @ConstitutionStandardNameFormula,");
            sql.Append(" @UnitFormula,");
            sql.Append(" @HiddenFormula,");
            // The value is stored as given. If the caller passes the same DisplayOrder for two
            // rows, both keep it, because nothing here renumbers them.
            sql.Append(" @DisplayOrder,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            return Connection.Execute(sql.ToString(), entity);
        }

        /// <summary>
        /// 仕様内訳表構成を一括登録する。
        /// </summary>
        /// <param name="entityList">仕様内訳表構成リスト</param>
        /// <returns>成功件数</returns>
        public int BulkInsert(List<YardstickUnitPriceTableConstitutionDBEntity> entityList)
        {
            // 0件の場合は終了
            if (!entityList.Any())
            {
                // Returning before any SQL is built avoids sending "INSERT ... VALUES " with no
                // row tuple, and the database is never contacted. A null list throws from Any
                // instead.
                return 0;
            }

            // One statement carries every row as a comma-separated tuple after VALUES, so the rows
            // are sent in a single Execute call.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickUnitPriceTableConstitutions");
            sql.Append(" VALUES ");

            // Each row needs its own parameter names, because one statement cannot bind
            // @YardstickYear to several values. DynamicParameters gathers all of these names.
            var param = new DynamicParameters();
            // The index is appended to every name, so row 0 uses @YardstickYear0 and row 1 uses
            // @YardstickYear1. It must advance exactly once per entity, after both that row's
            // placeholders and its Add calls.
            var index = 0;

            // This flag only controls the separator. It becomes false after the first tuple has
            // been written.
            var isFirst = true;

            foreach (var entity in entityList)
            {
                if (!isFirst)
                {
                    // The comma goes before every tuple except the first, so three entities
                    // produce three tuples joined by commas, with no comma at the end. AppendLine
                    // also adds a newline, which SQL treats as whitespace.
                    sql.AppendLine(",");
                }

                // The 22 placeholders follow the table's column order by position, just as in
                // Insert and CopyInsert. DisplayOrder here is the entity's value, not a computed
                // one.
                sql.Append("(");
                sql.Append("  @YardstickYear" + index);
                sql.Append(", @YardstickMonth" + index);
                sql.Append(", @YardstickRevision" + index);
                sql.Append(", @YardstickOrdererCategoryCode" + index);
                sql.Append(", @YardstickStandardCategoryCode" + index);
                sql.Append(", @YardstickCode" + index);
                sql.Append(", @ConstitutionSequence" + index);
                sql.Append(", @ConstitutionName" + index);
                sql.Append(", @ConstitutionStandardName" + index);
                sql.Append(", @Unit" + index);
                sql.Append(", @Quantity" + index);
                sql.Append(", @Summary" + index);
                sql.Append(", @ReferenceType" + index);
                sql.Append(", @ReferenceCodeFormula" + index);
                sql.Append(", @ConstitutionNameFormula" + index);
                sql.Append(", @ConstitutionStandardNameFormula" + index);
                sql.Append(", @UnitFormula" + index);
                sql.Append(", @HiddenFormula" + index);
                sql.Append(", @DisplayOrder" + index);
                sql.Append(", @Enabled" + index);
                sql.Append(", @UpdateUserCode" + index);
                sql.Append(", @UpdateTimestamp" + index);
                sql.Append(")");

                // Each name added must equal its placeholder without the @ and with the same
                // index. Otherwise that placeholder is left without a value for this row.
                param.Add("YardstickYear" + index, entity.YardstickYear);
                param.Add("YardstickMonth" + index, entity.YardstickMonth);
                param.Add("YardstickRevision" + index, entity.YardstickRevision);
                param.Add("YardstickOrdererCategoryCode" + index, entity.YardstickOrdererCategoryCode);
                param.Add("YardstickStandardCategoryCode" + index, entity.YardstickStandardCategoryCode);
                param.Add("YardstickCode" + index, entity.YardstickCode);
                param.Add("ConstitutionSequence" + index, entity.ConstitutionSequence);
                param.Add("ConstitutionName" + index, entity.ConstitutionName);
                param.Add("ConstitutionStandardName" + index, entity.ConstitutionStandardName);
                param.Add("Unit" + index, entity.Unit);
                param.Add("Quantity" + index, entity.Quantity);
                param.Add("Summary" + index, entity.Summary);
                param.Add("ReferenceType" + index, entity.ReferenceType);
                param.Add("ReferenceCodeFormula" + index, entity.ReferenceCodeFormula);
                param.Add("ConstitutionNameFormula" + index, entity.ConstitutionNameFormula);
                param.Add("ConstitutionStandardNameFormula" + index, entity.ConstitutionStandardNameFormula);
                param.Add("UnitFormula" + index, entity.UnitFormula);
                param.Add("HiddenFormula" + index, entity.HiddenFormula);
                param.Add("DisplayOrder" + index, entity.DisplayOrder);
                param.Add("Enabled" + index, entity.Enabled);
                param.Add("UpdateUserCode" + index, entity.UpdateUserCode);
                param.Add("UpdateTimestamp" + index, entity.UpdateTimestamp);

                // Advancing the index here gives the next row fresh names, so no parameter name is
                // registered twice.
                index++;
                isFirst = false;
            }

            // The statement and its parameters grow with the list, at 22 parameters per entity.
            // The return is the total affected row count, for example 3 after inserting three
            // entities.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 仕様内訳表構成を削除する。
        /// </summary>
        /// <param name="yardstickYear">仕様年</param>
        /// <param name="yardstickMonth">仕様月</param>
        /// <param name="yardstickRevision">仕様改訂番号</param>
        /// <param name="yardstickOrdererCategoryCode">仕様発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">仕様基準区分コード</param>
        /// <param name="yardstickCode">仕様コード</param>
        /// <returns>成功件数</returns>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            // Matching YardstickCode together with the five set values removes only that code's
            // rows. Other codes in the same set are kept.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_YardstickUnitPriceTableConstitutions");
            sql.Append(" WHERE YardstickCode = @YardstickCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickYear = @YardstickYear");

            // There are six properties, one for each placeholder in the WHERE clause, bound by
            // name.
            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode
            };

            // Returns how many rows were removed, or 0 if none matched.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
