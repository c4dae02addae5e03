/*
 * Keeps the common-table headers of an expense-kind category in M_ExpenseKindCommonTables: number,
 * title, display order and enabled flag. Select returns the headers of one category in display
 * order. InsertOnDuplicateKeyUpdate either adds a header at the end of that order or, when its key
 * already exists, overwrites the header's editable fields while keeping its position. Delete
 * removes one header; its cells are held in M_ExpenseKindCommonTableCells. Statements go through
 * Dapper on the base-class Connection.
 */
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using Dapper;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MariaDB.Dao
{
    public class ExpenseKindCommonTableDao : BaseDao
    {
        public ExpenseKindCommonTableDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// Disabled headers are included, and ties in DisplayOrder come back in an order the server
        /// chooses.
        /// </summary>
        public List<ExpenseKindCommonTableDBEntity> Select(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("SELECT");
            stringBuilder.Append(" ExpenseKindYear,");
            stringBuilder.Append(" ExpenseKindMonth,");
            stringBuilder.Append(" ExpenseKindRevision,");
            stringBuilder.Append(" ExpenseKindCategoryCode,");
            stringBuilder.Append(" CommonTableCode,");
            stringBuilder.Append(" CommonTableNumber,");
            stringBuilder.Append(" CommonTableTitle,");
            stringBuilder.Append(" DisplayOrder,");
            stringBuilder.Append(" Enabled,");
            stringBuilder.Append(" UpdateUserCode,");
            stringBuilder.Append(" UpdateTimestamp");

            stringBuilder.Append(" FROM M_ExpenseKindCommonTables");

            stringBuilder.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            stringBuilder.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            stringBuilder.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            stringBuilder.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            stringBuilder.Append(" ORDER BY DisplayOrder");

            var listValue = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode
            };
            var results = Connection.Query<ExpenseKindCommonTableDBEntity>(sql: stringBuilder.ToString(), param: listValue);

            return results.ToList();
        }

        public int InsertOnDuplicateKeyUpdate(ExpenseKindCommonTableDBEntity entity)
        {//登録、更新の際は今まで通り上書きになってしまう
            // Ten values are filled by position, with the computed DisplayOrder in the eighth
            // column, so the table's column order must match.
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("INSERT INTO M_ExpenseKindCommonTables");
            stringBuilder.Append(" VALUES ");
            stringBuilder.Append("(@ExpenseKindYear,");
            stringBuilder.Append(" @ExpenseKindMonth,");
            stringBuilder.Append(" @ExpenseKindRevision,");
            stringBuilder.Append(" @ExpenseKindCategoryCode,");
            stringBuilder.Append(" @CommonTableCode,");
            stringBuilder.Append(" @CommonTableNumber,");
            stringBuilder.Append(" @CommonTableTitle,");
            // Numbering is per category. A category holding orders 1 and 2 gives a new header 3,
            // and an empty category gives 1. The subquery is also evaluated when the row turns out
            // to be a duplicate.
            stringBuilder.Append(" (SELECT");
            stringBuilder.Append(" COALESCE(MAX(MEKCT.DisplayOrder) + 1, 1) AS DisplayOrder");
            stringBuilder.Append(" FROM M_ExpenseKindCommonTables MEKCT");
            stringBuilder.Append(" WHERE MEKCT.ExpenseKindYear = @ExpenseKindYear");
            stringBuilder.Append(" AND MEKCT.ExpenseKindMonth = @ExpenseKindMonth");
            stringBuilder.Append(" AND MEKCT.ExpenseKindRevision = @ExpenseKindRevision");
            stringBuilder.Append(" AND MEKCT.ExpenseKindCategoryCode = @ExpenseKindCategoryCode),");
            stringBuilder.Append(" @Enabled,");//ContraintDefaultTrue(念のいれる)　
            stringBuilder.Append(" @UpdateUserCode,");
            stringBuilder.Append(" @UpdateTimestamp)");
            // DisplayOrder is left out of the update list, so an existing header keeps its place
            // and the number computed above is discarded. The key columns are not rewritten
            // either.
            stringBuilder.Append(" ON DUPLICATE KEY UPDATE");
            stringBuilder.Append(" CommonTableNumber = @CommonTableNumber,");
            stringBuilder.Append(" CommonTableTitle = @CommonTableTitle,");
            stringBuilder.Append(" Enabled = @Enabled,");
            stringBuilder.Append(" UpdateUserCode = @UpdateUserCode,");
            stringBuilder.Append(" UpdateTimestamp = @UpdateTimestamp");

            // DisplayOrder is not bound, so a value set on the entity has no effect on either the
            // insert or the update.
            var listValue = new
            {
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                ExpenseKindCategoryCode = entity.ExpenseKindCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableNumber = entity.CommonTableNumber,
                CommonTableTitle = entity.CommonTableTitle,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            // Returns the affected-row count the server reports for an insert-or-update.
            return Connection.Execute(stringBuilder.ToString(), listValue);
        }

        /// <summary>
        /// 物理削除.
        /// </summary>
        public int Delete(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string commonTableCode)
        {
            // Deletes only the header row. Its cells are removed by calling
            // ExpenseKindCommonTableCellDao.Delete with the same five arguments; the other headers
            // keep their DisplayOrder values, so a gap can remain in the numbering.
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("DELETE FROM M_ExpenseKindCommonTables");
            stringBuilder.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            stringBuilder.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            stringBuilder.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            stringBuilder.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            stringBuilder.Append(" AND CommonTableCode = @CommonTableCode");

            var listValue = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
                CommonTableCode = commonTableCode
            };
            // Returns 1 when the header existed and 0 otherwise.
            return Connection.Execute(stringBuilder.ToString(), listValue);
        }
    }
}
