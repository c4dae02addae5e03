/*
 * Reads, adds and deletes the cells of the common tables that belong to an expense-kind category,
 * stored in M_ExpenseKindCommonTableCells. A cell is identified by year, month, revision, category
 * code, common table code and cell. Select fetches the cells of one category, Insert writes one
 * cell exactly as given, and Delete drops all cells of one common table. Each method runs a single
 * Dapper statement with named parameters.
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
    public class ExpenseKindCommonTableCellDao : BaseDao
    {
        public ExpenseKindCommonTableCellDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// The cells of every common table in the category come back in one list, told apart by
        /// CommonTableCode. There is no ORDER BY and no Enabled filter, so disabled cells are
        /// included and the order is up to the server.
        /// </summary>
        public List<ExpenseKindCommonTableCellDBEntity> Select(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("SELECT");
            stringBuilder.Append(" ExpenseKindYear,");
            stringBuilder.Append(" ExpenseKindMonth,");
            stringBuilder.Append(" ExpenseKindRevision,");
            stringBuilder.Append(" ExpenseKindCategoryCode,");
            stringBuilder.Append(" CommonTableCode,");
            stringBuilder.Append(" CommonTableCell,");
            stringBuilder.Append(" CommonTableCellType,");
            stringBuilder.Append(" CommonTableCellValue,");
            stringBuilder.Append(" Enabled,");
            stringBuilder.Append(" UpdateUserCode,");
            stringBuilder.Append(" UpdateTimestamp");

            stringBuilder.Append(" FROM M_ExpenseKindCommonTableCells");

            stringBuilder.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            stringBuilder.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            stringBuilder.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            stringBuilder.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");

            var listValue = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode
            };
            var results = Connection.Query<ExpenseKindCommonTableCellDBEntity>(sql: stringBuilder.ToString(), param: listValue);

            return results.ToList();
        }

        public int Insert(ExpenseKindCommonTableCellDBEntity entity)
        {
            // All eleven columns are filled by position from the entity, with no computed values,
            // so the placeholder order must match the table. The database decides whether
            // CommonTableCell is unique within a table.
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("INSERT INTO M_ExpenseKindCommonTableCells");
            stringBuilder.Append(" VALUES ");
            stringBuilder.Append("(@ExpenseKindYear,");
            stringBuilder.Append(" @ExpenseKindMonth,");
            stringBuilder.Append(" @ExpenseKindRevision,");
            stringBuilder.Append(" @ExpenseKindCategoryCode,");
            stringBuilder.Append(" @CommonTableCode,");
            stringBuilder.Append(" @CommonTableCell,");
            stringBuilder.Append(" @CommonTableCellType,");
            stringBuilder.Append(" @CommonTableCellValue,");
            stringBuilder.Append(" @Enabled,");//ContraintDefaultTrue(念のいれる)　
            stringBuilder.Append(" @UpdateUserCode,");
            stringBuilder.Append(" @UpdateTimestamp)");

            // Each property name must equal its @ placeholder for Dapper to bind it.
            return Connection.Execute(stringBuilder.ToString(), new
            {
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                ExpenseKindCategoryCode = entity.ExpenseKindCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableCell = entity.CommonTableCell,
                CommonTableCellType = entity.CommonTableCellType,//必須
                CommonTableCellValue = entity.CommonTableCellValue,//必須
                Enabled = entity.Enabled,//デフォルトTRUE
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            });
        }

        /// <summary>
        /// 物理削除.
        /// </summary>
        public int Delete(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string commonTableCode)
        {//Compositeキーになるのでdeleteが対象
            // Without a cell in the filter, this clears every cell of the chosen common table. A
            // caller that rewrites a table's cells can then insert the full new set without key
            // clashes.
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("DELETE FROM M_ExpenseKindCommonTableCells");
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
            // Returns the count of deleted cells, which is 0 when the table had none.
            return Connection.Execute(stringBuilder.ToString(), listValue);
        }
    }
}
