/*
 * Reads the application types of one expense kind from the expense kind database, which
 * ExpenseKindDBFile locates by year, month, revision and category code. Because the category code
 * is part of the file choice, the expense kind code is looked up only inside that category's file.
 * Select passes the inherited connection and the expense kind code to a new
 * ExpenseKindApplicationTypesDao.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「諸経費-適用種別」DBライブラリ
    /// Libraries to manipulate the 「Expense Kind Application Types」 database.
    /// </summary>
    public class ExpenseKindApplicationTypesDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public ExpenseKindApplicationTypesDBLibrary (string expenseKindYear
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
        /// 諸経費-適用種別一覧取得
        /// Select Expense Kind Application Types.
        /// </summary>
        /// <param name="expenseKindCode">諸経費コード Expense kind Code</param>
        public IEnumerable<ExpenseKindApplicationTypeDBEntity> Select (string expenseKindCode)
        {
            ExpenseKindApplicationTypesDao dao = new ExpenseKindApplicationTypesDao (this.Connection);
            // The code is forwarded unchanged, and the DAO's rows are returned as it gives them.
            return dao.Select (expenseKindCode);
        }
    }
}
