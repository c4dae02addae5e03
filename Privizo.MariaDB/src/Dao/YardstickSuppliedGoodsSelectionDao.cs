/*
 * Reads and writes the selection rows of M_YardstickSuppliedGoodsSelections. Each row ties a
 * yardstick code and constitution sequence to an expense kind aggregate code and a selection
 * formula string. Select fetches all rows of one standard category, Insert writes one row exactly
 * as supplied, and Delete clears the rows of one yardstick code. No number is generated in SQL in
 * this class: ConstitutionSequence always comes from the caller. All statements run through Dapper
 * on the constructor's connection, with values bound by @ name.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class YardstickSuppliedGoodsSelectionDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao, whose Connection every method below uses.
        /// </summary>
        public YardstickSuppliedGoodsSelectionDao(MySqlConnection connection) : base(connection)
        {
        }

        #region 検索
        /// <summary>
        /// Select
        /// </summary>
        public List<YardstickSuppliedGoodsSelectionDBEntity> Select(
            string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode
            )
        {
            // Returns all selection rows for the five-part key across every yardstick code, or an
            // empty list when none match. Each column name maps onto the entity property of the
            // same name.
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" YS.YardstickYear,");
            sb.Append(" YS.YardstickMonth,");
            sb.Append(" YS.YardstickRevision,");
            sb.Append(" YS.YardstickOrdererCategoryCode,");
            sb.Append(" YS.YardstickStandardCategoryCode,");
            sb.Append(" YS.YardstickCode,");
            sb.Append(" YS.ConstitutionSequence,");
            sb.Append(" YS.ExpenseKindAggregateCode,");
            sb.Append(" YS.SelectionFormula,");
            sb.Append(" YS.Enabled,");
            sb.Append(" YS.UpdateUserCode,");
            sb.Append(" YS.UpdateTimestamp");
            sb.Append(" FROM M_YardstickSuppliedGoodsSelections YS");
            //条件
            sb.Append(" WHERE YS.YardstickYear = @YardstickYear");
            sb.Append(" AND YS.YardstickMonth = @YardstickMonth");
            sb.Append(" AND YS.YardstickRevision = @YardstickRevision");
            sb.Append(" AND YS.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            // This is the last condition, and no ORDER BY follows. Row order is whatever the
            // database returns, so a caller that needs the rows by code or ConstitutionSequence
            // must sort the list itself.
            sb.Append(" AND YS.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
                      

            var query = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };

            return Connection.Query<YardstickSuppliedGoodsSelectionDBEntity>(sb.ToString(), query).ToList();
        }
        #endregion

        #region 登録
        /// <summary>
        /// INSERT
        /// </summary>
        public int Insert(YardstickSuppliedGoodsSelectionDBEntity entity)
        {
            // Writes one row with all twelve entity values. The caller supplies
            // ConstitutionSequence, so picking a number that fits the existing rows of the code is
            // the caller's job. Returns the affected row count.
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO M_YardstickSuppliedGoodsSelections");
            // No column list is given, so the twelve values must appear in the table's own column
            // order.
            sb.Append(" VALUES(");
            sb.Append(" @YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @ConstitutionSequence,");
            sb.Append(" @ExpenseKindAggregateCode,");
            sb.Append(" @SelectionFormula,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // Twelve properties, one per @ name in the VALUES list above; Dapper matches them by
            // name.
            var query = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode,
                SelectionFormula = entity.SelectionFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sb.ToString(), query);
        }
        #endregion       

        #region 削除
        /// <summary>
        /// DELETE
        /// </summary>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision,
           string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            // Removes every selection row of one yardstick code under the five-part key. Returns
            // the number of rows deleted, or 0 when none matched.
            StringBuilder sb = new StringBuilder();

            sb.Append("DELETE FROM M_YardstickSuppliedGoodsSelections");
            sb.Append(" WHERE YardstickYear = @YardstickYear");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickCode = @YardstickCode");
            var query = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode,
            };

            return Connection.Execute(sb.ToString(), query);
        }
        #endregion
    }
}
