/*
 * Reads expense kinds from the embedded database: the list and single lookups of M_ExpenseKinds,
 * the hierarchy tree in M_ExpenseKindHierarchies, and one expense kind's conditions with their
 * selection values, input formulas and disable rules. The condition query joins rows that the
 * separate condition, selection-value and input-value DAOs insert, matching them on
 * ExpenseKindCode, ConditionCode and Node, so those three keys must agree across the tables. Reads
 * work on the plain connection, and Insert writes M_ExpenseKinds on the transaction passed to the
 * second constructor.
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
    /// DAO for ExpenseKind.
    /// </summary>
    public class ExpenseKindDao : Bases.BaseDao
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        public ExpenseKindDao(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection"> Connection. </param>
        /// <param name="transaction"> Transaction. </param>
        public ExpenseKindDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Select.
        /// </summary>
        /// <returns> Entities. </returns>
        public IEnumerable<ExpenseKindDBEntity> SelectList()
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" ExpenseKindCode,");
            sql.Append(" ExpenseKindName,");
            sql.Append(" ExpenseKindNameKana,");
            sql.Append(" ExpenseKindNameAlias,");
            sql.Append(" ExpenseKindNameRegex,");
            sql.Append(" ExpenseKindStandardName,");
            sql.Append(" WorkPeriodCalculationMethod,");
            sql.Append(" Document,");
            sql.Append(" ApplicableYearVersionStartDate,");
            sql.Append(" ApplicableYearVersionEndDate,");
            sql.Append(" UpdateDate,");
            sql.Append(" Remarks,");
            sql.Append(" OrderingSourceAncillaryInformation,");
            sql.Append(" DisplayOrder");
            sql.Append(" FROM M_ExpenseKinds");
            // The rows are sorted by DisplayOrder and then turned into a list. The whole table is
            // therefore read before the method returns, and the result can be enumerated more than
            // once.
            sql.Append(" ORDER BY DisplayOrder");

            return Connection.Query<ExpenseKindDBEntity>(sql.ToString()).ToList();
        }

        /// <summary>
        /// SELECT.
        /// </summary>
        /// <param name="expenseKindCode"> ExpenseKindCode. </param>
        /// <returns> ExpenseKindDBEntity. </returns>
        public ExpenseKindDBEntity Select(string expenseKindCode)
        {
            var sql = new StringBuilder();

            // This uses the same column list as SelectList, so a column added to one must also be
            // added to the other for both to fill the entity the same way.
            sql.Append("SELECT");
            sql.Append(" ExpenseKindCode,");
            sql.Append(" ExpenseKindName,");
            sql.Append(" ExpenseKindNameKana,");
            sql.Append(" ExpenseKindNameAlias,");
            sql.Append(" ExpenseKindNameRegex,");
            sql.Append(" ExpenseKindStandardName,");
            sql.Append(" WorkPeriodCalculationMethod,");
            sql.Append(" Document,");
            sql.Append(" ApplicableYearVersionStartDate,");
            sql.Append(" ApplicableYearVersionEndDate,");
            sql.Append(" UpdateDate,");
            sql.Append(" Remarks,");
            sql.Append(" OrderingSourceAncillaryInformation,");
            sql.Append(" DisplayOrder");
            sql.Append(" FROM M_ExpenseKinds");
            sql.Append(" WHERE ExpenseKindCode = @ExpenseKindCode");

            var param = new
            {
                ExpenseKindCode = expenseKindCode,
            };

            var entities = Connection.Query<ExpenseKindDBEntity>(sql.ToString(), param);

            // Dapper buffers rows by default, so Count and First work on the same loaded result
            // without querying twice. No match returns null rather than throwing. If several rows
            // share the code, the first row SQLite returned is used, and with no ORDER BY that
            // order is SQLite's own.
            if (entities.Count() <= 0) return null;

            return entities.First();
        }

        /// <summary>
        /// SELECT. 費目階層用.
        /// </summary>
        /// <returns> Entities. </returns>
        public IEnumerable<ExpenseKindHierarchyDBEntity> SelectHierarchy()
        {
            var sql = new StringBuilder();

            // Node and ParentNode are returned as stored, but only rows with ElementType 1 are
            // read here; rows of other types come from SelectHierarchyOrder. There is no ORDER BY,
            // so DisplayOrder is returned for the caller to sort by.
            sql.Append("SELECT");
            sql.Append(" MEKH.Node AS Node,");
            sql.Append(" MEKH.ParentNode AS ParentNode,");
            sql.Append(" MEKH.ElementType AS ElementType,");
            sql.Append(" MEKH.CategoryCode AS CategoryCode,");
            sql.Append(" MEKH.CategoryName AS CategoryName,");
            sql.Append(" MEKH.ExpenseKindCode AS ExpenseKindCode,");
            sql.Append(" MEKH.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_ExpenseKindHierarchies MEKH");
            sql.Append(" WHERE MEKH.ElementType = 1");

            return Connection.Query<ExpenseKindHierarchyDBEntity>(sql.ToString());
        }

        /// <summary>
        /// SELECT.
        /// </summary>
        /// <param name="parentNode"> ParentNode. </param>
        /// <returns> Entities. </returns>
        public IEnumerable<ExpenseKindHierarchyOrderDBEntity> SelectHierarchyOrder(long parentNode)
        {
            var sql = new StringBuilder();

            // The recursive CTE RMEKH collects every descendant of parentNode at any depth. The
            // first SELECT takes the direct children, and the part after UNION ALL keeps adding
            // rows whose ParentNode is a Node already gathered, until a pass adds nothing. The
            // parent row itself is not included, and the hierarchy must have no cycles or the
            // recursion never ends.
            sql.Append("WITH RECURSIVE RMEKH AS");

            sql.Append(" (SELECT");
            sql.Append(" MEKH.Node,");
            sql.Append(" MEKH.ElementType,");
            sql.Append(" MEKH.ExpenseKindCode,");
            sql.Append(" MEKH.DisplayOrder");
            sql.Append(" FROM M_ExpenseKindHierarchies MEKH");
            sql.Append(" WHERE MEKH.ParentNode = @ParentNode");

            sql.Append(" UNION ALL");

            sql.Append(" SELECT");
            sql.Append(" MEKH.Node,");
            sql.Append(" MEKH.ElementType,");
            sql.Append(" MEKH.ExpenseKindCode,");
            sql.Append(" MEKH.DisplayOrder");
            sql.Append(" FROM M_ExpenseKindHierarchies MEKH, RMEKH");
            sql.Append(" WHERE MEKH.ParentNode = RMEKH.Node)");

            sql.Append(" SELECT");
            sql.Append(" RMEKH.ExpenseKindCode,");
            sql.Append(" RMEKH.DisplayOrder");
            sql.Append(" FROM RMEKH RMEKH");
            // Only rows whose ElementType is not '1' are returned, as ExpenseKindCode and
            // DisplayOrder. For example, if parent 10 has children 11 (ElementType 1) and 12, and
            // 11 has child 13, RMEKH holds 11, 12 and 13, and the query returns 12 and 13. Nothing
            // is sorted, so callers order the rows by DisplayOrder themselves.
            sql.Append(" WHERE RMEKH.ElementType <> '1'");

            var param = new
            {
                ParentNode = parentNode,
            };

            return Connection.Query<ExpenseKindHierarchyOrderDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// SELECT.
        /// </summary>
        /// <param name="expenseKindCode"> ExpenseKindCode. </param>
        /// <returns> Entities. </returns>
        public IEnumerable<ExpenseKindConditionExtensionDBEntity> SelectCondition(string expenseKindCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MEKC.ExpenseKindCode AS ExpenseKindCode,");
            sql.Append(" MEKC.ConditionCode AS ConditionCode,");
            sql.Append(" MEKC.Node AS Node,");
            sql.Append(" MEKC.ParentNode AS ParentNode,");
            sql.Append(" MEKC.ConditionItemCode AS ConditionItemCode,");
            sql.Append(" MEKC.ConditionTitle AS ConditionTitle,");
            sql.Append(" MEKC.ConditionTitleAlias AS ConditionTitleAlias,");
            sql.Append(" MEKC.ConditionTitleRegex AS ConditionTitleRegex,");
            sql.Append(" MEKC.InputType AS InputType,");
            sql.Append(" MEKC.RecommendFormula AS RecommendFormula,");
            sql.Append(" MEKC.CanNotPDFMatching AS CanNotPDFMatching,");
            sql.Append(" MEKC.Annotation AS Annotation,");
            sql.Append(" MEKC.DisplayOrder AS DisplayOrder,");
            sql.Append(" MEKCSV.SelectionValue AS SelectionValue,");
            sql.Append(" MEKCIV.DefaultInputValueFormula AS DefaultInputValueFormula,");
            sql.Append(" MEKCIV.PlaceHolderValueFormula AS PlaceHolderValueFormula,");
            sql.Append(" MEKCIV.InputCheckFormula AS InputCheckFormula");
            sql.Append(" FROM M_ExpenseKindConditions MEKC");
            // Both joins are LEFT OUTER, so a condition with no selection or input rows still
            // appears once, with those columns null. Each extra matching row multiplies the
            // output: 3 selection values and 1 input-value row give 3 rows repeating the same
            // condition and formulas, and 3 and 2 give 6. Callers must group by ExpenseKindCode,
            // ConditionCode and Node to rebuild one condition.
            sql.Append(" LEFT OUTER JOIN M_ExpenseKindConditionSelectionValues MEKCSV");
            // All three keys must match, so a selection value stored under the right ConditionCode
            // but a different Node does not attach.
            sql.Append(" ON MEKCSV.Node = MEKC.Node");
            sql.Append(" AND MEKCSV.ConditionCode = MEKC.ConditionCode");
            sql.Append(" AND MEKCSV.ExpenseKindCode = MEKC.ExpenseKindCode");
            sql.Append(" LEFT OUTER JOIN M_ExpenseKindConditionInputValues MEKCIV");
            sql.Append(" ON MEKCIV.Node = MEKC.Node");
            sql.Append(" AND MEKCIV.ConditionCode = MEKC.ConditionCode");
            sql.Append(" AND MEKCIV.ExpenseKindCode = MEKC.ExpenseKindCode");
            sql.Append(" WHERE MEKC.ExpenseKindCode = @ExpenseKindCode");
            // Sorting by ConditionCode and then Node keeps all joined rows of one condition next
            // to each other, so grouping can proceed in one pass; DisplayOrder only breaks ties.
            sql.Append(" ORDER BY MEKC.ConditionCode, MEKC.Node, MEKC.DisplayOrder");

            var param = new
            {
                ExpenseKindCode = expenseKindCode,
            };

            return Connection.Query<ExpenseKindConditionExtensionDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// SELECT.
        /// </summary>
        /// <param name="expenseKindCode"> ExpenseKindCode. </param>
        /// <returns> Entities. </returns>
        public IEnumerable<ExpenseKindConditionDisableConditionDBEntity> SelectDisableCondition(string expenseKindCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MEKCDC.ExpenseKindCode,");
            sql.Append(" MEKCDC.DisableConditionSequence,");
            sql.Append(" MEKCDC.DisableConditionFormula,");
            sql.Append(" MEKCDC.DisableConditionCode,");
            sql.Append(" MEKCDC.DisableConditionItemCode");
            sql.Append(" FROM M_ExpenseKindConditionDisableConditions MEKCDC");
            sql.Append(" WHERE MEKCDC.ExpenseKindCode = @ExpenseKindCode");
            // The rows are filtered to one expense kind and sorted by DisableConditionSequence; an
            // unknown code gives an empty sequence.
            sql.Append(" ORDER BY MEKCDC.DisableConditionSequence");

            var param = new
            {
                ExpenseKindCode = expenseKindCode,
            };

            return Connection.Query<ExpenseKindConditionDisableConditionDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// INSERT.
        /// </summary>
        /// <param name="entities"> Entities. </param>
        /// <param name="cancellationToken"> CancellationToken. </param>
        /// <returns> Number of rows processed. </returns>
        public Task<int> Insert(IList<ExpenseKindDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            // The VALUES list is positional with no column list, so the fourteen parameters must
            // follow the column order of M_ExpenseKinds; they match the order of the SELECT lists
            // above. Each entity supplies one row, and the task is returned unawaited for the
            // caller to await before committing.
            sql.Append("INSERT INTO M_ExpenseKinds");
            sql.Append(" VALUES(");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @ExpenseKindName,");
            sql.Append(" @ExpenseKindNameKana,");
            sql.Append(" @ExpenseKindNameAlias,");
            sql.Append(" @ExpenseKindNameRegex,");
            sql.Append(" @ExpenseKindStandardName,");
            sql.Append(" @WorkPeriodCalculationMethod,");
            sql.Append(" @Document,");
            sql.Append(" @ApplicableYearVersionStartDate,");
            sql.Append(" @ApplicableYearVersionEndDate,");
            sql.Append(" @UpdateDate,");
            sql.Append(" @Remarks,");
            sql.Append(" @OrderingSourceAncillaryInformation,");
            sql.Append(" @DisplayOrder)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
