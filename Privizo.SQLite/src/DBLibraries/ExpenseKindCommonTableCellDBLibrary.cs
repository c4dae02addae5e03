/*
 * Reads every cell of the expense kind common tables from the file that
 * ExpenseKindCommonTableDBFile picks by year, month, revision and category code. BaseDBLibrary
 * owns the connection. Select wraps it in a new ExpenseKindCommonTableCellDao on each call and
 * returns all rows with no filter.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「諸経費共通表セル」DBライブラリ
    /// Libraries to manipulate the 「Expense Kind Common Table Cell」 database.
    /// </summary>
    public sealed class ExpenseKindCommonTableCellDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public ExpenseKindCommonTableCellDBLibrary (string expenseKindYear
            , string expenseKindMonth
            , short expenseKindRevision
            , string expenseKindCategoryCode
            )
            : base (new ExpenseKindCommonTableDBFile (
                expenseKindYear: expenseKindYear, expenseKindMonth: expenseKindMonth
                , expenseKindRevision: expenseKindRevision
                , expenseKindCategoryCode: expenseKindCategoryCode
                ).DatabaseFilePath
                )
        { }

        /// <summary>
        /// 諸経費共通表セル一覧取得
        /// Select Expense Kind Common Table Cells.
        /// </summary>
        public IEnumerable<ExpenseKindCommonTableCellDBEntity> Select ()
        {
            // Select takes no code, so filtering the cells by table is left to the caller.
            ExpenseKindCommonTableCellDao dao = new ExpenseKindCommonTableCellDao (this.Connection);
            return dao.Select ();
        }
    }
}
