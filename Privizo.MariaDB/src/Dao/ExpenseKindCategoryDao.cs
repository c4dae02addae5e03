/*
 * Maintains the expense-kind categories of one year, month and revision in
 * M_ExpenseKindCategories. Select returns the enabled categories in display order. Insert places a
 * new category after the existing ones by letting the database compute its DisplayOrder. Delete
 * clears every category of the revision. Each method sends one parameterised statement through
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
    public class ExpenseKindCategoryDao : BaseDao
    {
        public ExpenseKindCategoryDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// Disabled categories are left out, and the list is empty when the revision has no enabled
        /// category.
        /// </summary>
        public List<ExpenseKindCategoryDBEntity> Select(string expenseKindYear, string expenseKindMonth, short expenseKindRevision)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("SELECT");
            stringBuilder.Append(" MEKC.ExpenseKindYear AS ExpenseKindYear,");
            stringBuilder.Append(" MEKC.ExpenseKindMonth AS ExpenseKindMonth,");
            stringBuilder.Append(" MEKC.ExpenseKindRevision AS ExpenseKindRevision,");
            stringBuilder.Append(" MEKC.ExpenseKindCategoryCode AS ExpenseKindCategoryCode,");
            stringBuilder.Append(" MEKC.ExpenseKindCategoryName AS ExpenseKindCategoryName,");
            stringBuilder.Append(" MEKC.DisplayOrder AS DisplayOrder,");
            stringBuilder.Append(" MEKC.Enabled AS Enabled,");
            stringBuilder.Append(" MEKC.UpdateUserCode AS UpdateUserCode,");
            stringBuilder.Append(" MEKC.UpdateTimestamp AS UpdateTimestamp");

            stringBuilder.Append(" FROM M_ExpenseKindCategories MEKC");

            stringBuilder.Append(" WHERE MEKC.Enabled = True");
            stringBuilder.Append(" AND MEKC.ExpenseKindRevision = @ExpenseKindRevision");
            stringBuilder.Append(" AND MEKC.ExpenseKindMonth = @ExpenseKindMonth");
            stringBuilder.Append(" AND MEKC.ExpenseKindYear = @ExpenseKindYear");

            // DisplayOrder comes from Insert, so this order is the order in which the categories
            // were added.
            stringBuilder.Append(" ORDER BY MEKC.DisplayOrder");

            var listValue = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision
            };
            var results = Connection.Query<ExpenseKindCategoryDBEntity>(sql: stringBuilder.ToString(), param: listValue);

            return results.ToList();
        }

        /// <summary>
        /// DisplayOrderは最大値を採番して登録する。
        /// </summary>
        public int Insert(ExpenseKindCategoryDBEntity entity)
        {
            // The VALUES list is positional, with the computed DisplayOrder in the sixth column,
            // so it must follow the table's column order.
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("INSERT INTO M_ExpenseKindCategories");
            stringBuilder.Append(" VALUES(");
            stringBuilder.Append(" @ExpenseKindYear,");
            stringBuilder.Append(" @ExpenseKindMonth,");
            stringBuilder.Append(" @ExpenseKindRevision,");
            stringBuilder.Append(" @ExpenseKindCategoryCode,");
            stringBuilder.Append(" @ExpenseKindCategoryName,");//必ず
            // The maximum is taken over every category of the revision, disabled ones included,
            // not per category. A revision holding orders 1 to 3 gives the new category 4, and an
            // empty revision gives 1.
            stringBuilder.Append(" (SELECT");
            stringBuilder.Append(" COALESCE(MAX(MEKC.DisplayOrder) + 1, 1) AS DisplayOrder");
            stringBuilder.Append(" FROM M_ExpenseKindCategories MEKC");
            stringBuilder.Append(" WHERE MEKC.ExpenseKindRevision = @ExpenseKindRevision");
            stringBuilder.Append(" AND MEKC.ExpenseKindMonth = @ExpenseKindMonth");
            stringBuilder.Append(" AND MEKC.ExpenseKindYear = @ExpenseKindYear),");
            stringBuilder.Append(" @Enabled,");//ContraintDefaultTrue(念のいれる)　
            stringBuilder.Append(" @UpdateUserCode,");
            stringBuilder.Append(" @UpdateTimestamp)");

            // No DisplayOrder is bound, so any value on the entity is ignored.
            return Connection.Execute(stringBuilder.ToString(), new
            {
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                ExpenseKindCategoryCode = entity.ExpenseKindCategoryCode,
                ExpenseKindCategoryName = entity.ExpenseKindCategoryName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            });
        }

        /// <summary>
        /// 物理削除を行います。
        /// </summary>
        public int Delete(string expenseKindYear, string expenseKindMonth, short expenseKindRevision)
        {
            // Removes every category of the revision, enabled or not. Rows keyed by category in
            // the application-type, common-table and common-table-cell tables are not touched by
            // this statement.
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("DELETE FROM M_ExpenseKindCategories");
            stringBuilder.Append(" WHERE ExpenseKindRevision = @ExpenseKindRevision");
            stringBuilder.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            stringBuilder.Append(" AND ExpenseKindYear = @ExpenseKindYear");

            return Connection.Execute(stringBuilder.ToString(), new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision
            });
        }
    }
}
