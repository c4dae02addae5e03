/*
 * Reads, adds, copies and removes rows of M_YardstickConditionDisableConditions with Dapper over
 * the connection given to the base class. Rows are grouped by year, month, revision, orderer
 * category and standard category, then by YardstickCode, and DisableConditionSequence numbers the
 * rows inside one YardstickCode. Insert lets the database assign that number as one past the
 * current maximum. CopyInsert stores the number the entity already carries, so reproduced rows
 * keep identical numbering. Delete removes all sequences of one YardstickCode at once.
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
    /// <summary>
    /// 見積条件無効条件情報 Dao
    /// </summary>
    public class YardstickConditionDisableConditionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlConnection</param>
        public YardstickConditionDisableConditionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 見積条件無効条件情報取得
        /// </summary>
        /// <param name="yardstickYear">見積根拠年</param>
        /// <param name="yardstickMonth">見積根拠月</param>
        /// <param name="yardstickRevision">見積根拠発注者リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">見積根拠発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">見積根拠基準書区分コード</param>
        /// <returns>見積条件無効条件情報</returns>
        public List<YardstickConditionDisableConditionDBEntity> Select(string yardstickYear, string yardstickMonth,
            Int16 yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // Every column is aliased to its own name, so Dapper maps each onto the entity member
            // of that name; changing an alias changes which member receives the value.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MYCDC.YardstickYear AS YardstickYear,");
            sql.Append(" MYCDC.YardstickMonth AS YardstickMonth,");
            sql.Append(" MYCDC.YardstickRevision AS YardstickRevision,");
            sql.Append(" MYCDC.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sql.Append(" MYCDC.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sql.Append(" MYCDC.YardstickCode AS YardstickCode,");
            sql.Append(" MYCDC.DisableConditionSequence AS DisableConditionSequence,");
            sql.Append(" MYCDC.DisableConditionFormula AS DisableConditionFormula,");
            sql.Append(" MYCDC.DisableConditionCode AS DisableConditionCode,");
            sql.Append(" MYCDC.DisableConditionItemCode AS DisableConditionItemCode,");
            sql.Append(" MYCDC.Enabled AS Enabled,");
            sql.Append(" MYCDC.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MYCDC.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_YardstickConditionDisableConditions MYCDC");
            // The predicates run from standard category down to year, the reverse of the parameter
            // order, but AND order does not change which rows match. With no filter on
            // YardstickCode or Enabled, all codes and any disabled rows in the group are returned.
            sql.Append(" WHERE MYCDC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND MYCDC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND MYCDC.YardstickRevision = @YardstickRevision");
            sql.Append(" AND MYCDC.YardstickMonth = @YardstickMonth");
            sql.Append(" AND MYCDC.YardstickYear = @YardstickYear");

            // Property names must match the @ placeholders, because Dapper binds by name.
            object param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };
            // An empty match yields an empty list. There is no ORDER BY, so rows arrive in
            // whatever order the database returns them and callers must not assume sequence order.
            return Connection.Query<YardstickConditionDisableConditionDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 見積条件無効条件情報 Insert
        /// </summary>
        /// <param name="entity">見積条件無効条件情報 Entity</param>
        /// <returns>影響行数</returns>
        public int Insert(YardstickConditionDisableConditionDBEntity entity)
        {
            // Values are bound by position against the table's columns, so these thirteen must
            // keep the table's column order, with the sequence in the seventh slot.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickConditionDisableConditions");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            // The subquery picks the next sequence for this YardstickCode and group. With existing
            // sequences 1, 2 and 5 it yields 6, so gaps are not refilled; with no rows, MAX
            // returns NULL and COALESCE yields 1.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MYCDC.DisableConditionSequence) + 1, 1) AS DisableConditionSequence");
            sql.Append(" FROM M_YardstickConditionDisableConditions MYCDC");
            // The subquery repeats all six keys, so numbering restarts for each YardstickCode
            // within each group; leaving any key out would count across codes or groups.
            sql.Append(" WHERE MYCDC.YardstickCode = @YardstickCode");
            sql.Append(" AND MYCDC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND MYCDC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND MYCDC.YardstickRevision = @YardstickRevision");
            sql.Append(" AND MYCDC.YardstickMonth = @YardstickMonth");
            sql.Append(" AND MYCDC.YardstickYear = @YardstickYear),");
            sql.Append(" @DisableConditionFormula,");
            sql.Append(" @DisableConditionCode,");
            sql.Append(" @DisableConditionItemCode,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // DisableConditionSequence is in the parameters but has no placeholder in this
            // statement, so the value the caller set on the entity is not what gets stored. The
            // assigned number also cannot be read from the return value, which is only a row
            // count.
            object param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                DisableConditionSequence = entity.DisableConditionSequence,
                DisableConditionFormula = entity.DisableConditionFormula,
                DisableConditionCode = entity.DisableConditionCode,
                DisableConditionItemCode = entity.DisableConditionItemCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            // Returns the affected row count, normally 1; database errors surface as exceptions.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 見積根拠情報参照複製
        /// </summary>
        /// <param name="entity">見積条件無効条件情報 Entity</param>
        /// <returns>影響行数</returns>
        public int CopyInsert(YardstickConditionDisableConditionDBEntity entity)
        {
            // Unlike Insert, the sequence comes from @DisableConditionSequence, so the stored
            // number is whatever the entity carries. Copied rows numbered 1, 2 and 5 stay 1, 2 and
            // 5 rather than becoming 1, 2 and 3.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickConditionDisableConditions");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            sql.Append(" @DisableConditionSequence,");
            sql.Append(" @DisableConditionFormula,");
            sql.Append(" @DisableConditionCode,");
            sql.Append(" @DisableConditionItemCode,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // The parameters mirror Insert's, but here every property, the sequence included, is
            // referenced by the SQL.
            object param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                DisableConditionSequence = entity.DisableConditionSequence,
                DisableConditionFormula = entity.DisableConditionFormula,
                DisableConditionCode = entity.DisableConditionCode,
                DisableConditionItemCode = entity.DisableConditionItemCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            // Returns the count of rows written; a database error raises an exception instead.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 見積条件無効条件情報 Delete
        /// </summary>
        /// <param name="yardstickYear">見積根拠年</param>
        /// <param name="yardstickMonth">見積根拠月</param>
        /// <param name="yardstickRevision">見積根拠発注者リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">見積根拠発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">見積根拠基準書区分コード</param>
        /// <param name="yardstickCode">見積根拠コード</param>
        /// <returns>影響行数</returns>
        public int Delete(string yardstickYear, string yardstickMonth, Int16 yardstickRevision,
            string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            // Every sequence of one YardstickCode in the group is removed together, so a later
            // Insert for that code finds no rows and starts numbering at 1 again.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_YardstickConditionDisableConditions");
            sql.Append(" WHERE YardstickCode = @YardstickCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickYear = @YardstickYear");
            object param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode
            };
            // Returns the number of rows deleted, which is 0 when the code had no disable
            // conditions.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
