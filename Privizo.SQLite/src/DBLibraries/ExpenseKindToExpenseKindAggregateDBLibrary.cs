/*
 * Reads the links from one expense kind to expense kind aggregates, stored in the per-category
 * expense kind database that ExpenseKindDBFile locates. The aggregates themselves live in the
 * separate file read by ExpenseKindAggregateDBLibrary, so resolving these links needs that library
 * as well. Select forwards the code to a new DAO.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「諸経費-諸経費区分集計」DBライブラリ
    /// Libraries to manipulate the 「Expense Kind To Expense Kind Aggregate」 database.
    /// </summary>
    public sealed class ExpenseKindToExpenseKindAggregateDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public ExpenseKindToExpenseKindAggregateDBLibrary (string expenseKindYear
            , string expenseKindMonth
            , short expenseKindRevision
            , string expenseKindCategoryCode
            )
            : base (new ExpenseKindDBFile (
                expenseKindYear: expenseKindYear, expenseKindMonth: expenseKindMonth
                , expenseKindRevision: expenseKindRevision
                , expenseKindCategoryCode: expenseKindCategoryCode
                ).DatabaseFilePath
                )
        { }

        /// <summary>
        /// 諸経費-諸経費区分集計
        /// Select ExpenseKindToExpenseKindAggregate.
        /// </summary>
        /// <param name="expenseKindCode">諸経費コード Expense kind Code</param>
        public IEnumerable<ExpenseKindToExpenseKindAggregateDBEntity> Select (string expenseKindCode)
        {
            // Each call builds a new DAO on the inherited connection; the library keeps no other
            // state.
            var dao = new ExpenseKindToExpenseKindAggregateDao (this.Connection);
            return dao.Select (expenseKindCode);
        }
    }
}
