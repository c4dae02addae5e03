/*
 * Maintains M_ExpenseKinds rows through Dapper: it lists the kinds of one scope in display order,
 * inserts or updates a single kind, and deletes one kind by its full key. SQL is assembled in a
 * StringBuilder, and values are bound from anonymous objects whose property names match the @
 * placeholders. On insert, the database chooses DisplayOrder so that a new kind lands after the
 * highest order in its scope. On a key collision, the statement updates the descriptive columns in
 * place and leaves DisplayOrder as it was, so Select keeps returning existing kinds in their
 * established order. No method holds state or opens a transaction.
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
    public class ExpenseKindDao : BaseDao
    {
        public ExpenseKindDao(MySqlConnection connection) : base(connection)
        {

        }
        /// <summary>
        /// Returns all kinds of the year, month, revision and category scope, enabled and disabled
        /// alike, sorted ascending by DisplayOrder. Rows that share a DisplayOrder have no defined
        /// order relative to each other. An unmatched scope gives an empty list.
        /// </summary>
        public List<ExpenseKindDBEntity> Select(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("SELECT");
            sb.Append(" ExpenseKindYear,");
            sb.Append(" ExpenseKindMonth,");
            sb.Append(" ExpenseKindRevision,");
            sb.Append(" ExpenseKindCategoryCode,");
            sb.Append(" ExpenseKindCode,");
            sb.Append(" ExpenseKindName,");
            sb.Append(" ExpenseKindNameKana,");
            sb.Append(" ExpenseKindNameAlias,");
            sb.Append(" ExpenseKindNameRegex,");
            sb.Append(" ExpenseKindStandardName,");
            sb.Append(" WorkPeriodCalculationMethod,");
            sb.Append(" Document,");
            sb.Append(" ApplicableYearVersionStartDate,");
            sb.Append(" ApplicableYearVersionEndDate,");
            sb.Append(" UpdateDate,");
            sb.Append(" Remarks,");
            sb.Append(" OrderingSourceAncillaryInformation,");
            sb.Append(" DisplayOrder,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_ExpenseKinds");
            // The WHERE conditions are joined with AND, so listing them in a different order from
            // the other DAOs does not change which rows match.
            sb.Append(" WHERE ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindYear = @ExpenseKindYear");
            sb.Append(" ORDER BY DisplayOrder");
            var parameter = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
            };
            return Connection.Query<ExpenseKindDBEntity>(sb.ToString(), parameter).ToList();
        }
        /// <summary>
        /// Inserts the kind, or, when the values collide with an existing primary or unique key,
        /// updates that row instead. Returns Dapper's affected-row count for the statement.
        /// </summary>
        public int InsertOnDuplicateKeyUpdate(ExpenseKindDBEntity entity)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("INSERT INTO M_ExpenseKinds");
            // Values bind by position with no column list. The placeholders from @ExpenseKindYear
            // to @UpdateTimestamp, including the subquery in the DisplayOrder slot, must follow
            // the table's column order exactly.
            sb.Append(" VALUES ");
            sb.Append("(@ExpenseKindYear,");
            sb.Append(" @ExpenseKindMonth,");
            sb.Append(" @ExpenseKindRevision,");
            sb.Append(" @ExpenseKindCategoryCode,");
            sb.Append(" @ExpenseKindCode,");
            sb.Append(" @ExpenseKindName,");
            sb.Append(" @ExpenseKindNameKana,");
            sb.Append(" @ExpenseKindNameAlias,");
            sb.Append(" @ExpenseKindNameRegex,");
            sb.Append(" @ExpenseKindStandardName,");
            sb.Append(" @WorkPeriodCalculationMethod,");
            sb.Append(" @Document,");
            sb.Append(" @ApplicableYearVersionStartDate,");
            sb.Append(" @ApplicableYearVersionEndDate,");
            sb.Append(" @UpdateDate,");
            sb.Append(" @Remarks,");
            sb.Append(" @OrderingSourceAncillaryInformation,");
            // DisplayOrder comes from this subquery, not from the entity: it is the largest
            // DisplayOrder in the same four-part scope plus one. For example, a scope holding
            // orders 1, 2 and 5 gives 6. In an empty scope, MAX returns NULL, NULL + 1 stays NULL,
            // and COALESCE turns that into 1.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MEK.DisplayOrder) + 1, 1) AS DisplayOrder");
            sb.Append(" FROM M_ExpenseKinds MEK");
            sb.Append(" WHERE MEK.ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND MEK.ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND MEK.ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND MEK.ExpenseKindYear = @ExpenseKindYear),");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            // The update list leaves out the key columns and DisplayOrder, so an existing kind
            // keeps its position; the DisplayOrder computed in VALUES only takes effect when a new
            // row is created.
            sb.Append(" ON DUPLICATE KEY UPDATE");
            sb.Append(" ExpenseKindName = @ExpenseKindName,");
            sb.Append(" ExpenseKindNameKana = @ExpenseKindNameKana,");
            sb.Append(" ExpenseKindNameAlias = @ExpenseKindNameAlias,");
            sb.Append(" ExpenseKindNameRegex = @ExpenseKindNameRegex,");
            sb.Append(" ExpenseKindStandardName = @ExpenseKindStandardName,");
            sb.Append(" WorkPeriodCalculationMethod = @WorkPeriodCalculationMethod,");
            sb.Append(" Document = @Document,");
            sb.Append(" ApplicableYearVersionStartDate = @ApplicableYearVersionStartDate,");
            sb.Append(" ApplicableYearVersionEndDate = @ApplicableYearVersionEndDate,");
            sb.Append(" UpdateDate = @UpdateDate,");
            sb.Append(" Remarks = @Remarks,");
            sb.Append(" OrderingSourceAncillaryInformation = @OrderingSourceAncillaryInformation,");
            sb.Append(" Enabled = @Enabled,");
            sb.Append(" UpdateUserCode = @UpdateUserCode,");
            sb.Append(" UpdateTimestamp = @UpdateTimestamp");
            // Placeholders that appear both in VALUES and in the update list, such as
            // @ExpenseKindName, take the same bound value in both places.
            var parameter = new
            {
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                ExpenseKindCategoryCode = entity.ExpenseKindCategoryCode,
                ExpenseKindCode = entity.ExpenseKindCode,
                ExpenseKindName = entity.ExpenseKindName,
                ExpenseKindNameKana = entity.ExpenseKindNameKana,
                ExpenseKindNameAlias = entity.ExpenseKindNameAlias,
                ExpenseKindNameRegex = entity.ExpenseKindNameRegex,
                ExpenseKindStandardName = entity.ExpenseKindStandardName,
                WorkPeriodCalculationMethod = entity.WorkPeriodCalculationMethod,
                Document = entity.Document,
                ApplicableYearVersionStartDate = entity.ApplicableYearVersionStartDate,
                ApplicableYearVersionEndDate = entity.ApplicableYearVersionEndDate,
                UpdateDate = entity.UpdateDate,
                Remarks = entity.Remarks,
                OrderingSourceAncillaryInformation = entity.OrderingSourceAncillaryInformation,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            return Connection.Execute(sb.ToString(), parameter);
        }
        /// <summary>
        /// Deletes exactly one kind, identified by all five key parts, and returns the number of
        /// rows removed, which is 0 when the kind does not exist. The statement names only
        /// M_ExpenseKinds; the other DAOs in this namespace each have their own Delete.
        /// </summary>
        public int Delete(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string expenseKindCode)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("DELETE FROM M_ExpenseKinds");
            sb.Append(" WHERE ExpenseKindCode = @ExpenseKindCode");
            sb.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindYear = @ExpenseKindYear");
            var parameter = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
                ExpenseKindCode = expenseKindCode
            };
            return Connection.Execute(sb.ToString(), parameter);
        }
    }
}
