/*
 * Reads the constitution rows of one expense kind from the per-category expense kind database that
 * ExpenseKindDBFile locates by year, month, revision and category code. The library holds only the
 * connection from BaseDBLibrary. Select creates an ExpenseKindConstitutionDao over that connection
 * and passes the expense kind code through.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「諸経費-構成」DBライブラリ
    /// Libraries to manipulate the 「Expense Kind Constitution」 database.
    /// </summary>
    public sealed class ExpenseKindConstitutionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public ExpenseKindConstitutionDBLibrary (string expenseKindYear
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
        /// 諸経費-構成一覧取得
        /// Select Expense Kind Constitutions.
        /// </summary>
        /// <param name="expenseKindCode">諸経費コード Expense kind Code</param>
        public IEnumerable<ExpenseKindConstitutionDBEntity> Select (string expenseKindCode)
        {
            // The category code given at construction fixes which file is opened, so only that
            // category's rows are searched for this code.
            ExpenseKindConstitutionDao dao = new ExpenseKindConstitutionDao (this.Connection);
            return dao.Select (expenseKindCode);
        }
    }
}
