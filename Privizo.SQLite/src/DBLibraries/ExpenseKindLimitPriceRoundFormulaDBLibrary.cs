/*
 * Reads the rounding formula for one expense kind's upper limit price from the expense kind
 * database that ExpenseKindDBFile locates by year, month, revision and category code. Select
 * builds an ExpenseKindLimitPriceRoundFormulaDao on the connection owned by BaseDBLibrary and
 * returns one entity for the given code.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「諸経費-上限額金額まるめ計算式」DBライブラリ
    /// Libraries to manipulate the 「Expense Kind Limit Price Round Formula」 database.
    /// </summary>
    public sealed class ExpenseKindLimitPriceRoundFormulaDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public ExpenseKindLimitPriceRoundFormulaDBLibrary (string expenseKindYear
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
        /// 諸経費-上限額金額まるめ計算式
        /// Select Expense Kind Limit Price Round Formula.
        /// </summary>
        /// <param name="expenseKindCode">諸経費コード Expense kind Code</param>
        public ExpenseKindLimitPriceRoundFormulaDBEntity Select (string expenseKindCode)
        {
            // Unlike most expense kind libraries, this returns a single entity rather than a
            // sequence, so the caller gets whatever the DAO returns when the code has no row.
            ExpenseKindLimitPriceRoundFormulaDao dao = new ExpenseKindLimitPriceRoundFormulaDao (this.Connection);
            return dao.Select (expenseKindCode);
        }
    }
}
