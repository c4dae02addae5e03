/*
 * Reads, inserts and bulk-deletes the tree rows of M_ExpenseKindHierarchies through Dapper. Each
 * row links a Node to its ParentNode and carries an ElementType, category code and name, an
 * expense kind code and a DisplayOrder, all within one year, month, revision and category scope.
 * Select returns only the enabled rows of a scope, while Delete clears the whole scope regardless
 * of Enabled. A scope can therefore be rebuilt by deleting it and then inserting each row again.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao.Bases;

#pragma warning disable CS1591
namespace Privizo.MariaDB.Dao
{
    public class ExpenseKindHierarchyDao : BaseDao
    {
        public ExpenseKindHierarchyDao(MySqlConnection connection) : base(connection)
        {

        }
        /// <summary>
        /// Returns the enabled hierarchy rows of one scope as flat records. No ORDER BY is applied,
        /// so a caller building the tree must link rows through Node and ParentNode and sort by
        /// DisplayOrder itself. An unmatched scope gives an empty list.
        /// </summary>
        public List<ExpenseKindHierarchyDBEntity> Select(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("SELECT");
            // Each column is aliased to its bare name, so the result names match the entity
            // properties that Dapper maps by name.
            sb.Append(" MEKH.ExpenseKindYear AS ExpenseKindYear,");
            sb.Append(" MEKH.ExpenseKindMonth AS ExpenseKindMonth,");
            sb.Append(" MEKH.ExpenseKindRevision AS ExpenseKindRevision,");
            sb.Append(" MEKH.ExpenseKindCategoryCode AS ExpenseKindCategoryCode,");
            sb.Append(" MEKH.Node AS Node,");
            sb.Append(" MEKH.ParentNode AS ParentNode,");
            sb.Append(" MEKH.ElementType AS ElementType,");
            sb.Append(" MEKH.CategoryCode AS CategoryCode,");
            sb.Append(" MEKH.CategoryName AS CategoryName,");
            sb.Append(" MEKH.ExpenseKindCode AS ExpenseKindCode,");
            sb.Append(" MEKH.DisplayOrder AS DisplayOrder,");
            sb.Append(" MEKH.Enabled AS Enabled,");
            sb.Append(" MEKH.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MEKH.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_ExpenseKindHierarchies MEKH");
            // In MySQL and MariaDB, True is the literal 1, so only rows whose Enabled equals 1
            // pass this filter.
            sb.Append(" WHERE MEKH.Enabled = True");
            sb.Append(" AND MEKH.ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND MEKH.ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND MEKH.ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND MEKH.ExpenseKindYear = @ExpenseKindYear");
            var parameter = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
            };
            return Connection.Query<ExpenseKindHierarchyDBEntity>(sb.ToString(), parameter).ToList();
        }
        /// <summary>
        /// Inserts one hierarchy row by position with no column list, so the placeholder order must
        /// match the table's column order. The caller supplies Node, ParentNode and DisplayOrder;
        /// nothing is generated here. Returns the affected-row count, and a key collision raises an
        /// exception.
        /// </summary>
        public int Insert(ExpenseKindHierarchyDBEntity entity)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("INSERT INTO M_ExpenseKindHierarchies");
            sb.Append(" VALUES(");
            sb.Append(" @ExpenseKindYear,");
            sb.Append(" @ExpenseKindMonth,");
            sb.Append(" @ExpenseKindRevision,");
            sb.Append(" @ExpenseKindCategoryCode,");
            sb.Append(" @Node,");
            sb.Append(" @ParentNode,");
            sb.Append(" @ElementType,");
            sb.Append(" @CategoryCode,");
            sb.Append(" @CategoryName,");
            sb.Append(" @ExpenseKindCode,");
            sb.Append(" @DisplayOrder,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            var parameter = new
            {
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                ExpenseKindCategoryCode = entity.ExpenseKindCategoryCode,
                Node = entity.Node,
                ParentNode = entity.ParentNode,
                ElementType = entity.ElementType,
                CategoryCode = entity.CategoryCode,
                CategoryName = entity.CategoryName,
                ExpenseKindCode = entity.ExpenseKindCode,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            return Connection.Execute(sb.ToString(), parameter);
        }
        /// <summary>
        /// Unlike the other Delete methods, this one takes no expense kind code. It removes every
        /// hierarchy row of the scope, enabled or disabled, and returns the number removed; an
        /// empty scope returns 0.
        /// </summary>
        public int Delete(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("DELETE FROM M_ExpenseKindHierarchies");
            sb.Append(" WHERE ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindYear = @ExpenseKindYear");
            var parameter = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
            };
            return Connection.Execute(sb.ToString(), parameter);
        }
    }
}
