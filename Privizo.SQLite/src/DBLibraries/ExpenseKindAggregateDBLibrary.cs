/*
 * Reads the expense kind aggregate database that ExpenseKindAggregateDBFile chooses by year, month
 * and revision. Three queries share the connection owned by BaseDBLibrary: the aggregates
 * themselves, the regular expressions for matching aggregates in PDF text, and the links from
 * details to aggregates. Each method builds its own DAO over that connection, so the calls are
 * independent and may run in any order while the library is open.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「諸経費区分集計」DBライブラリ
    /// Libraries to manipulate the 「Expense Kind Aggregate」 database.
    /// </summary>
    public sealed class ExpenseKindAggregateDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public ExpenseKindAggregateDBLibrary (string expenseKindAggregateYear
            , string expenseKindAggregateMonth
            , short expenseKindAggregateRevision
            )
            : base (new ExpenseKindAggregateDBFile (
                expenseKindAggregateYear: expenseKindAggregateYear, expenseKindAggregateMonth: expenseKindAggregateMonth
                , expenseKindAggregateRevision: expenseKindAggregateRevision
                ).DatabaseFilePath
                )
        { }

        /// <summary>
        /// リストの取得.
        /// Select list.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ExpenseKindAggregateDBEntity> Select ()
        {
            var dao = new ExpenseKindAggregateDao (this.Connection);
            return dao.SelectList ();
        }
        /// <summary>
        /// 諸経費区分集計PDF抽出正規表現の取得.
        /// Select list of Expense Kind Aggregate PDF Matching Regular Expression.
        /// </summary>
        public IEnumerable<ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity> SelectPDFRegularExpressions ()
        {
            // This uses the same connection and file as Select with a different DAO, so both lists
            // come from the same year, month and revision.
            var dao = new ExpenseKindAggregatePDFMatchingRegularExpressionDao (this.Connection);
            return dao.SelectList ();
        }

        /// <summary>
        /// 内訳と諸経費区分集計の関連
        /// 
        /// Relation between 
        ///   Detail
        ///   Expense kind aggregate
        /// </summary>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectClassificationsToExpenseKindAggregates ()
        {
            // DetailToExpenseKindAggregateDao yields ExpenseKindAggregateSettingDBEntity rows, the
            // same type that MachineOperationCommonDBLibrary.SelectAggregates returns for machine
            // operations.
            var dao = new DetailToExpenseKindAggregateDao (this.Connection);
            return dao.SelectList ();
        }
    }
}
