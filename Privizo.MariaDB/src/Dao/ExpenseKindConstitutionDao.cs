/*
 * Reads, adds and removes rows of M_ExpenseKindConstitutions through Dapper, over a
 * MySqlConnection supplied at construction. Each method builds its SQL text in a StringBuilder,
 * binds values through an anonymous object whose property names match the @ placeholders, and runs
 * the statement on the base class Connection. Select works on the four-part scope of year, month,
 * revision and category code. Delete narrows that scope to one expense kind code. The methods keep
 * no state of their own, and none starts a transaction, so grouping a delete with its re-inserts
 * atomically is left to the caller.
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
    public class ExpenseKindConstitutionDao : BaseDao
    {
        /// <summary>
        /// The connection is passed to BaseDao, and every statement here runs on the Connection it
        /// exposes; its lifetime belongs to whoever created it.
        /// </summary>
        public ExpenseKindConstitutionDao(MySqlConnection connection) : base(connection)
        {

        }
        /// <summary>
        /// Returns every constitution row of one scope, across all expense kind codes and whether
        /// enabled or not. There is no ORDER BY, so rows arrive in whatever order the server
        /// chooses, and a caller that needs ConstitutionSequence or DisplayOrder order must sort
        /// the list itself. When nothing matches, Dapper yields an empty sequence, so the result is
        /// an empty list rather than null.
        /// </summary>
        public List<ExpenseKindConstitutionDBEntity> Select(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode)
        {
            var sb = new System.Text.StringBuilder();
            // Each fragment starts with a space so the appended pieces stay separate tokens. Every
            // column except the last ends with a comma, so a column added at the end must take
            // over the comma placement.
            sb.Append("SELECT");
            sb.Append(" ExpenseKindYear,");
            sb.Append(" ExpenseKindMonth,");
            sb.Append(" ExpenseKindRevision,");
            sb.Append(" ExpenseKindCategoryCode,");
            sb.Append(" ExpenseKindCode,");
            sb.Append(" ConstitutionSequence,");
            sb.Append(" ExpenseKindItemCode,");
            sb.Append(" ExpenseKindItemLevel,");
            sb.Append(" ExpenseKindItemName,");
            sb.Append(" ConstructionCostConstitutionType,");
            sb.Append(" CombineAdditionTargetType,");
            sb.Append(" IsDeemedAssignLine,");
            sb.Append(" IsReferSingleColumn,");
            sb.Append(" EditableType,");
            sb.Append(" IsHiddenReportMainAreaItem,");
            sb.Append(" IsHiddenReportNotMainAreaItem,");
            sb.Append(" HiddenFormula,");
            sb.Append(" Formula,");
            sb.Append(" RoundFormula,");
            sb.Append(" CommentFormula,");
            sb.Append(" CommentRoundFormula,");
            sb.Append(" ConstructionPriceAdjustmentSequenceFormula,");
            sb.Append(" ConstructionPriceAdjustmentMinimumLimit,");
            sb.Append(" Remarks,");
            sb.Append(" DisplayOrder,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            // Dapper maps result columns to ExpenseKindConstitutionDBEntity properties by name, so
            // these names must match the entity's property names.
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_ExpenseKindConstitutions");
            sb.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            // The property names of this anonymous object become the bound parameter names, so
            // each must equal its @ placeholder; for example, ExpenseKindRevision feeds
            // @ExpenseKindRevision as a short.
            var parameter = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
            };
            return Connection.Query<ExpenseKindConstitutionDBEntity>(sb.ToString(), parameter).ToList();
        }
        /// <summary>
        /// Writes one entity as a new row and returns the affected-row count from Dapper's Execute,
        /// which is 1 on success. If the values collide with a primary or unique key, the server
        /// rejects the statement and the caller gets an exception, not a 0 return.
        /// </summary>
        public int Insert(ExpenseKindConstitutionDBEntity entity)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("INSERT INTO M_ExpenseKindConstitutions");
            // No column list is given, so values bind by position. The order of these placeholders
            // must equal the table's column order, and their count must equal its column count;
            // otherwise the insert fails or stores values in the wrong columns.
            sb.Append(" VALUES ");
            sb.Append("(@ExpenseKindYear,");
            sb.Append(" @ExpenseKindMonth,");
            sb.Append(" @ExpenseKindRevision,");
            sb.Append(" @ExpenseKindCategoryCode,");
            sb.Append(" @ExpenseKindCode,");
            sb.Append(" @ConstitutionSequence,");
            sb.Append(" @ExpenseKindItemCode,");
            sb.Append(" @ExpenseKindItemLevel,");
            sb.Append(" @ExpenseKindItemName,");
            sb.Append(" @ConstructionCostConstitutionType,");
            sb.Append(" @CombineAdditionTargetType,");
            sb.Append(" @IsDeemedAssignLine,");
            sb.Append(" @IsReferSingleColumn,");
            sb.Append(" @EditableType,");
            sb.Append(" @IsHiddenReportMainAreaItem,");
            sb.Append(" @IsHiddenReportNotMainAreaItem,");
            sb.Append(" @HiddenFormula,");
            sb.Append(" @Formula,");
            sb.Append(" @RoundFormula,");
            sb.Append(" @CommentFormula,");
            sb.Append(" @CommentRoundFormula,");
            sb.Append(" @ConstructionPriceAdjustmentSequenceFormula,");
            sb.Append(" @ConstructionPriceAdjustmentMinimumLimit,");
            sb.Append(" @Remarks,");
            sb.Append(" @DisplayOrder,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            // Every entity field is copied one-to-one, including UpdateUserCode and
            // UpdateTimestamp, so the caller must set those audit values before calling; nothing
            // here stamps them.
            var parameter = new
            {
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                ExpenseKindCategoryCode = entity.ExpenseKindCategoryCode,
                ExpenseKindCode = entity.ExpenseKindCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                ExpenseKindItemCode = entity.ExpenseKindItemCode,
                ExpenseKindItemLevel = entity.ExpenseKindItemLevel,
                ExpenseKindItemName = entity.ExpenseKindItemName,
                ConstructionCostConstitutionType = entity.ConstructionCostConstitutionType,
                CombineAdditionTargetType = entity.CombineAdditionTargetType,
                IsDeemedAssignLine = entity.IsDeemedAssignLine,
                IsReferSingleColumn = entity.IsReferSingleColumn,
                EditableType = entity.EditableType,
                IsHiddenReportMainAreaItem = entity.IsHiddenReportMainAreaItem,
                IsHiddenReportNotMainAreaItem = entity.IsHiddenReportNotMainAreaItem,
                HiddenFormula = entity.HiddenFormula,
                Formula = entity.Formula,
                RoundFormula = entity.RoundFormula,
                CommentFormula = entity.CommentFormula,
                CommentRoundFormula = entity.CommentRoundFormula,
                ConstructionPriceAdjustmentSequenceFormula = entity.ConstructionPriceAdjustmentSequenceFormula,
                ConstructionPriceAdjustmentMinimumLimit = entity.ConstructionPriceAdjustmentMinimumLimit,
                Remarks = entity.Remarks,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            return Connection.Execute(sb.ToString(), parameter);
        }
        /// <summary>
        /// Removes every constitution row of one expense kind within the scope, whatever its
        /// ConstitutionSequence, and returns how many rows were removed. Deleting a kind that has
        /// no rows is not an error and returns 0.
        /// </summary>
        public int Delete(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string expenseKindCode)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("DELETE FROM M_ExpenseKindConstitutions");
            sb.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND ExpenseKindCode = @ExpenseKindCode");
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
