/*
 * Reads the conditions of one expense kind from the expense kind database that ExpenseKindDBFile
 * selects by year, month, revision and category code. Select forwards the expense kind code to a
 * new ExpenseKindConditionDao built on the connection owned by BaseDBLibrary.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「諸経費-条件」DBライブラリ
    /// Libraries to manipulate the 「Expense Kind Condition」 database.
    /// </summary>
    public sealed class ExpenseKindConditionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public ExpenseKindConditionDBLibrary (string expenseKindYear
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
        /// 諸経費-条件一覧取得
        /// Select Expense Kind Conditions.
        /// </summary>
        /// <param name="expenseKindCode">諸経費コード Expense kind Code</param>
        public IEnumerable<ExpenseKindConditionDBEntity> Select (string expenseKindCode)
        {
            // ExpenseKindDBLibrary.SelectCondition reads conditions from the same file type
            // through ExpenseKindDao, but it returns ExpenseKindConditionExtensionDBEntity, so the
            // two results are of different types.
            ExpenseKindConditionDao dao = new ExpenseKindConditionDao (this.Connection);
            return dao.Select (expenseKindCode);
        }
    }
}
