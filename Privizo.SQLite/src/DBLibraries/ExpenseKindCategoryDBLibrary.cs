/*
 * Lists the expense kind categories for a year, month and revision. ExpenseKindCategoryDBFile
 * builds the path without a category code, so one file serves all categories.
 * ExpenseKindDBLibrary.SelectExpenseKindNodes uses this list to decide which per-category expense
 * kind files to open, and in what order.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「諸経費区分」DBライブラリ
    /// Libraries to manipulate the 「Expense Kind Category」 database.
    /// </summary>
    public sealed class ExpenseKindCategoryDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        /// <param name="expenseKindYear">Expense kind year.</param>
        /// <param name="expenseKindMonth">Expense kind month.</param>
        /// <param name="expenseKindRevision">Expense kind revision.</param>
        public ExpenseKindCategoryDBLibrary (string expenseKindYear
            , string expenseKindMonth
            , short expenseKindRevision
            )
            : base (new ExpenseKindCategoryDBFile (
                expenseKindYear: expenseKindYear, expenseKindMonth: expenseKindMonth
                , expenseKindRevision: expenseKindRevision
                ).DatabaseFilePath
                )
        { }

        /// <summary>
        /// 諸経費区分一覧取得
        /// Select Expense Kind Categories.
        /// </summary>
        public IEnumerable<ExpenseKindCategoryDBEntity> Select ()
        {
            ExpenseKindCategoryDao dao = new ExpenseKindCategoryDao (this.Connection);
            // Rows come back in the DAO's order, and SelectExpenseKindNodes follows that order
            // when it searches the categories for codes.
            return dao.SelectList ();
        }
    }
}
