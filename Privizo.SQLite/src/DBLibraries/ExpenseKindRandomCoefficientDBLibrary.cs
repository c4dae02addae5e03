/*
 * Reads the random coefficient table rows for one expense kind from the expense kind database that
 * ExpenseKindDBFile picks by year, month, revision and category code. The library keeps only the
 * connection owned by BaseDBLibrary. Select creates an ExpenseKindRandomCoefficientDao over that
 * connection on each call.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「諸経費-ﾗﾝﾀﾞﾑ係数表」DBライブラリ
    /// Libraries to manipulate the 「Expense Kind Random Coefficient」 database.
    /// </summary>
    public sealed class ExpenseKindRandomCoefficientDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public ExpenseKindRandomCoefficientDBLibrary (string expenseKindYear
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
        /// 諸経費-ﾗﾝﾀﾞﾑ係数表
        /// Select Expense Kind Random Coefficient.
        /// </summary>
        /// <param name="expenseKindCode">諸経費コード Expense kind Code</param>
        public IEnumerable<ExpenseKindRandomCoefficientDBEntity> Select (string expenseKindCode)
        {
            ExpenseKindRandomCoefficientDao dao = new ExpenseKindRandomCoefficientDao (this.Connection);
            // The expense kind code is forwarded as given, and the DAO's rows are returned without
            // sorting or filtering.
            return dao.Select (expenseKindCode);
        }
    }
}
