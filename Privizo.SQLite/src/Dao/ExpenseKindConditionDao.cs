/*
 * Reads and bulk-inserts the input conditions of expense kinds in M_ExpenseKindConditions. Select
 * returns one expense kind's conditions in display order and can run without a transaction, while
 * Insert writes a list on the caller's transaction. The two methods cover different columns:
 * Insert also writes ConditionTitleRegex and CanNotPDFMatching, which Select leaves out, so those
 * properties are not filled on entities read here.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// DAO for ExpenseKindCondition.
    /// </summary>
    public class ExpenseKindConditionDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        public ExpenseKindConditionDao(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Select.
        /// </summary>
        /// <param name="expenseKindCode"> ExpenseKindCode. </param>
        /// <returns> Entities. </returns>
        public IEnumerable<ExpenseKindConditionDBEntity> Select(string expenseKindCode)
        {
            var sql = new StringBuilder();

            // Node and ParentNode come back as stored. Ordering is by DisplayOrder alone, so
            // children of different parents are interleaved by that value, and an unknown code
            // yields an empty sequence.
            sql.Append("SELECT");
            sql.Append(" ExpenseKindCode,");
            sql.Append(" ConditionCode,");
            sql.Append(" Node,");
            sql.Append(" ParentNode,");
            sql.Append(" ConditionItemCode,");
            sql.Append(" ConditionTitle,");
            sql.Append(" ConditionTitleAlias,");
            sql.Append(" InputType,");
            sql.Append(" RecommendFormula,");
            sql.Append(" Annotation,");
            sql.Append(" DisplayOrder");
            sql.Append(" FROM M_ExpenseKindConditions");
            sql.Append(" WHERE ExpenseKindCode = @ExpenseKindCode");
            sql.Append(" ORDER BY DisplayOrder");

            // The code is bound as @ExpenseKindCode, so quotes inside it cannot change the
            // statement.
            var param = new
            {
                ExpenseKindCode = expenseKindCode,
            };

            return Connection.Query<ExpenseKindConditionDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entities"> Entities. </param>
        /// <param name="cancellationToken"> CancellationToken. </param>
        /// <returns> Number of rows processed. </returns>
        public Task<int> Insert(IList<ExpenseKindConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            // There are thirteen positional values with no column list, so their order must match
            // the table's columns exactly. This list differs from Select's by the two extra
            // fields. The task is returned for the caller to await before committing.
            sql.Append("INSERT INTO M_ExpenseKindConditions");
            sql.Append(" VALUES(");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @Node,");
            sql.Append(" @ParentNode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @ConditionTitle,");
            sql.Append(" @ConditionTitleAlias,");
            sql.Append(" @ConditionTitleRegex,");
            sql.Append(" @InputType,");
            sql.Append(" @RecommendFormula,");
            sql.Append(" @CanNotPDFMatching,");
            sql.Append(" @Annotation,");
            sql.Append(" @DisplayOrder)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
