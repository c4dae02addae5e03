/*
 * Reads, adds and removes rows of M_YardstickConditionMaterialSelections through the
 * MySqlConnection handed to the constructor, with Dapper binding named parameters and mapping
 * result columns onto entities. Select and Delete are narrowed by the same five key values (year,
 * month, revision, orderer category code and standard category code), and Delete also narrows by
 * yardstick code. Insert and CopyInsert write the same fifteen values by position. They differ
 * only in where DisplayOrder comes from: Insert computes the next order number in SQL, while
 * CopyInsert writes the value already held by the entity.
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
    /// 基準単価表選定条件素材に関連するDAOクラスです。
    /// </summary>
    public class YardstickConditionMaterialSelectionDao : BaseDao
    {
        /// <summary>
        /// <seealso cref="YardstickConditionMaterialSelectionDao"/>のインスタンスを生成します。
        /// 初期化時に指定された<paramref name="connection"/>がトランザクション制御に使用されます。
        /// </summary>
        /// <param name="connection"></param>
        public YardstickConditionMaterialSelectionDao(MySqlConnection connection) : base(connection)
        {
        }

        #region Select

        /// <summary>
        /// <seealso cref="YardstickConditionMaterialSelectionDBEntity"/>の一覧を取得します。
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <returns></returns>
        public List<YardstickConditionMaterialSelectionDBEntity> Select(string yardstickYear,
                                                                        string yardstickMonth,
                                                                        short yardstickRevision,
                                                                        string yardstickOrdererCategoryCode,
                                                                        string yardstickStandardCategoryCode)
        {
            // All fifteen stored columns are listed by name so that Dapper can map each one onto
            // the entity property with the same name; Dapper skips a column that has no matching
            // property.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" YardstickYear,");
            sb.Append(" YardstickMonth,");
            sb.Append(" YardstickRevision,");
            sb.Append(" YardstickOrdererCategoryCode,");
            sb.Append(" YardstickStandardCategoryCode,");
            sb.Append(" YardstickCode,");
            sb.Append(" ConditionCode,");
            sb.Append(" ConditionItemCode,");
            sb.Append(" BasicUnitPriceCode,");
            sb.Append(" RecommendFormula,");
            sb.Append(" Remarks,");
            sb.Append(" DisplayOrder,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_YardstickConditionMaterialSelections");

            // Only the five shared keys are filtered, so the result holds the rows of every
            // yardstick code, condition code and condition item code under that period and
            // category pair. No ORDER BY is given, so the row order is whatever the database
            // returns, and any sorting by DisplayOrder is left to the caller.
            sb.Append(" WHERE YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");

            // Each member name matches an @ placeholder above, and Dapper binds the values by
            // those names, so renaming a member without renaming its placeholder leaves that
            // placeholder unbound.
            var parameters = new {
                                     YardstickYear = yardstickYear,
                                     YardstickMonth = yardstickMonth,
                                     YardstickRevision = yardstickRevision,
                                     YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                                     YardstickStandardCategoryCode = yardstickStandardCategoryCode
                                 };

            // ToList runs the query to the end and loads every row, so the caller gets an empty
            // list rather than null when nothing matches.
            return Connection.Query<YardstickConditionMaterialSelectionDBEntity>(sb.ToString(), parameters).ToList();
        }
        #endregion

        #region Insert

        /// <summary>
        /// <seealso cref="YardstickConditionMaterialSelectionDBEntity"/>の情報データを登録します。
        /// </summary>
        /// <param name="entity"></param>
        public int Insert(YardstickConditionMaterialSelectionDBEntity entity)
        {
            // VALUES has no column list, so the fifteen values must stay in the table's own column
            // order; adding, removing or reordering a column in the table breaks this statement
            // and the one in CopyInsert alike.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickConditionMaterialSelections");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @ConditionCode,");
            sb.Append(" @ConditionItemCode,");
            sb.Append(" @BasicUnitPriceCode,");
            sb.Append(" @RecommendFormula,");
            sb.Append(" @Remarks,");
            // DisplayOrder is computed in SQL as one more than the highest DisplayOrder among rows
            // that share all eight key values of the new row: the five shared keys plus the
            // yardstick, condition and condition item codes. For example, existing orders 1, 2 and
            // 5 give 6. With no matching rows, MAX yields NULL and COALESCE turns the result into
            // 1, so the first row of each group starts at 1.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MYCMS.DisplayOrder) + 1, 1) AS DisplayOrder");
            sb.Append(" FROM M_YardstickConditionMaterialSelections MYCMS");
            sb.Append(" WHERE MYCMS.ConditionItemCode = @ConditionItemCode");
            sb.Append(" AND MYCMS.ConditionCode = @ConditionCode");
            sb.Append(" AND MYCMS.YardstickCode = @YardstickCode");
            sb.Append(" AND MYCMS.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYCMS.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYCMS.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYCMS.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYCMS.YardstickYear = @YardstickYear),");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // The properties are read straight off the entity, so every @ placeholder in the
            // statement takes the entity's current value at the time of the call.
            var parameters = new {
                                     entity.YardstickYear,
                                     entity.YardstickMonth,
                                     entity.YardstickRevision,
                                     entity.YardstickOrdererCategoryCode,
                                     entity.YardstickStandardCategoryCode,
                                     entity.YardstickCode,
                                     entity.ConditionCode,
                                     entity.ConditionItemCode,
                                     entity.BasicUnitPriceCode,
                                     entity.RecommendFormula,
                                     entity.Remarks,
                                     entity.DisplayOrder,
                                     entity.Enabled,
                                     entity.UpdateUserCode,
                                     entity.UpdateTimestamp
                                 };

            // Returns the affected row count from Execute, which is 1 when the single row is
            // written; a duplicate key or a column mismatch surfaces as a MySqlException rather
            // than as 0.
            return Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// 指定した情報で新規データを登録します。
        /// </summary>
        /// <param name="entity"></param>
        public int CopyInsert(YardstickConditionMaterialSelectionDBEntity entity)
        {
            // This is the same statement as Insert except that DisplayOrder is taken from the
            // entity, so a row being copied keeps its existing position instead of being appended
            // after the rows already present. The caller is responsible for supplying order values
            // that do not clash.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickConditionMaterialSelections");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @ConditionCode,");
            sb.Append(" @ConditionItemCode,");
            sb.Append(" @BasicUnitPriceCode,");
            sb.Append(" @RecommendFormula,");
            sb.Append(" @Remarks,");
            sb.Append(" @DisplayOrder,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var parameters = new {
                                     entity.YardstickYear,
                                     entity.YardstickMonth,
                                     entity.YardstickRevision,
                                     entity.YardstickOrdererCategoryCode,
                                     entity.YardstickStandardCategoryCode,
                                     entity.YardstickCode,
                                     entity.ConditionCode,
                                     entity.ConditionItemCode,
                                     entity.BasicUnitPriceCode,
                                     entity.RecommendFormula,
                                     entity.Remarks,
                                     entity.DisplayOrder,
                                     entity.Enabled,
                                     entity.UpdateUserCode,
                                     entity.UpdateTimestamp
                                 };

            // Returns the affected row count, 1 when the row is written.
            return Connection.Execute(sb.ToString(), parameters);
        }
        #endregion

        #region Delete

        /// <summary>
        /// <seealso cref="YardstickConditionMaterialSelectionDBEntity"/>の情報データを削除します。
        /// 削除データは、各キーで指定します。
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <param name="yardstickCode"></param>
        public int Delete(string yardstickYear,
                          string yardstickMonth,
                          short yardstickRevision,
                          string yardstickOrdererCategoryCode,
                          string yardstickStandardCategoryCode,
                          string yardstickCode)
        {
            // Removes, in one statement, every row of one yardstick code under the five shared
            // keys, across all of its condition codes and condition item codes.
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickConditionMaterialSelections");

            sb.Append(" WHERE YardstickCode = @YardstickCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");

            // The anonymous members supply the six key values for the placeholders in the WHERE
            // clause.
            var parameters = new { yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode, yardstickCode };

            // Returns how many rows were deleted; 0 means no row matched, and this is not treated
            // as an error here.
            return Connection.Execute(sb.ToString(), parameters);
        }
        #endregion
    }
}
