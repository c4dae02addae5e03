/*
 * Reads and bulk-inserts the cost composition items of expense kinds in
 * M_ExpenseKindConstitutions; each row carries a level, several flags and a set of formula
 * columns. Select loads all items of one expense kind in display order and needs no transaction,
 * while Insert writes a list on the transaction passed to the second constructor. The two methods
 * cover different columns: Insert also writes Remarks, which Select does not read, so Remarks is
 * not filled on entities read here.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// DAO for ExpenseKindConstitution.
    /// </summary>
    public class ExpenseKindConstitutionDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        public ExpenseKindConstitutionDao(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindConstitutionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Select.
        /// </summary>
        /// <param name="expenseKindCode"> ExpenseKindCode. </param>
        /// <returns> Entities. </returns>
        public IEnumerable<ExpenseKindConstitutionDBEntity> Select(string expenseKindCode)
        {
            var sql = new StringBuilder();

            // The columns are listed by name, and Dapper maps each one to the entity property of
            // the same name, so their order here does not affect the mapping.
            sql.Append("SELECT");
            sql.Append(" ExpenseKindCode,");
            sql.Append(" ConstitutionSequence,");
            sql.Append(" ExpenseKindItemCode,");
            sql.Append(" ExpenseKindItemLevel,");
            sql.Append(" ExpenseKindItemName,");
            sql.Append(" ConstructionCostConstitutionType,");
            sql.Append(" CombineAdditionTargetType,");
            sql.Append(" IsDeemedAssignLine,");
            sql.Append(" IsReferSingleColumn,");
            sql.Append(" EditableType,");
            sql.Append(" IsHiddenReportMainAreaItem,");
            sql.Append(" IsHiddenReportNotMainAreaItem,");
            sql.Append(" HiddenFormula,");
            sql.Append(" Formula,");
            sql.Append(" RoundFormula,");
            sql.Append(" CommentFormula,");
            sql.Append(" CommentRoundFormula,");
            sql.Append(" ConstructionPriceAdjustmentSequenceFormula,");
            sql.Append(" ConstructionPriceAdjustmentMinimumLimit,");
            sql.Append(" DisplayOrder");
            sql.Append(" FROM M_ExpenseKindConstitutions");
            sql.Append(" WHERE ExpenseKindCode = @ExpenseKindCode");
            // Rows are sorted by DisplayOrder, not by ConstitutionSequence, so any use that needs
            // sequence order must sort the rows itself.
            sql.Append(" ORDER BY DisplayOrder");

            var param = new
            {
                ExpenseKindCode = expenseKindCode,
            };

            // ToArray reads every row before returning, so the caller gets a finished array it can
            // enumerate many times without querying again; an unknown code gives an empty array.
            return Connection.Query<ExpenseKindConstitutionDBEntity>(sql.ToString(), param).ToArray();
        }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entities"> Entities. </param>
        /// <param name="cancellationToken"> CancellationToken. </param>
        /// <returns> Number of rows processed. </returns>
        public Task<int> Insert(IList<ExpenseKindConstitutionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            // There are twenty-one positional values with no column list, so the order must match
            // the table's columns exactly, including Remarks between
            // ConstructionPriceAdjustmentMinimumLimit and DisplayOrder. Adding or moving a column
            // in the table means changing this list. The task is returned unawaited for the caller
            // to await inside its transaction.
            sql.Append("INSERT INTO M_ExpenseKindConstitutions");
            sql.Append(" VALUES(");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ExpenseKindItemCode,");
            sql.Append(" @ExpenseKindItemLevel,");
            sql.Append(" @ExpenseKindItemName,");
            sql.Append(" @ConstructionCostConstitutionType,");
            sql.Append(" @CombineAdditionTargetType,");
            sql.Append(" @IsDeemedAssignLine,");
            sql.Append(" @IsReferSingleColumn,");
            sql.Append(" @EditableType,");
            sql.Append(" @IsHiddenReportMainAreaItem,");
            sql.Append(" @IsHiddenReportNotMainAreaItem,");
            sql.Append(" @HiddenFormula,");
            sql.Append(" @Formula,");
            sql.Append(" @RoundFormula,");
            sql.Append(" @CommentFormula,");
            sql.Append(" @CommentRoundFormula,");
            sql.Append(" @ConstructionPriceAdjustmentSequenceFormula,");
            sql.Append(" @ConstructionPriceAdjustmentMinimumLimit,");
            sql.Append(" @Remarks,");
            sql.Append(" @DisplayOrder)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
