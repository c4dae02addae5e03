/*
 * Reads expense kinds, their hierarchy, conditions and disable conditions from the per-category
 * database that ExpenseKindDBFile locates by year, month, revision and category code; each
 * instance method wraps the inherited connection in a new ExpenseKindDao. The static
 * SelectExpenseKindNodes opens its own libraries. It reads the ordered codes under one node from
 * the given category's file, then searches each category listed by ExpenseKindCategoryDBLibrary
 * for those codes. It stamps category, display order and node onto each match and returns the
 * matches sorted by display order.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「諸経費」DBライブラリ
    /// Libraries to manipulate the 「Expense Kind」 database.
    /// </summary>
    public sealed class ExpenseKindDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public ExpenseKindDBLibrary (string expenseKindYear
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
        /// 諸経費一覧取得
        /// Select Expense Kinds.
        /// </summary>
        public IEnumerable<ExpenseKindDBEntity> Select ()
        {
            ExpenseKindDao dao = new ExpenseKindDao (this.Connection);
            return dao.SelectList ();
        }
        /// <summary>
        /// 諸経費取得.
        /// Select Expense Kind.
        /// </summary>
        /// <param name="expenseKindCode">諸経費コード Expense kind Code</param>
        public ExpenseKindDBEntity Select (string expenseKindCode)
        {
            ExpenseKindDao dao = new ExpenseKindDao (this.Connection);
            return dao.Select (expenseKindCode);
        }
        /// <summary>
        /// 階層.
        /// 
        /// Hierarchy.
        /// </summary>
        public IEnumerable<ExpenseKindHierarchyDBEntity> SelectHierarchy ()
        {
            ExpenseKindDao dao = new ExpenseKindDao (this.Connection);
            return dao.SelectHierarchy ();
        }
        /// <summary>
        /// 諸経費階層ノード取得.
        /// Select expense kind hierarchy node.
        /// </summary>
        private IEnumerable<ExpenseKindHierarchyOrderDBEntity> SelectHierarchyOrder (long parentNode)
        {
            ExpenseKindDao dao = new ExpenseKindDao (this.Connection);
            return dao.SelectHierarchyOrder (parentNode);
        }

        /// <summary>
        /// 諸経費ノード取得.
        /// Select expense node.
        /// </summary>
        public static IEnumerable<ExpenseKindDBEntity> SelectExpenseKindNodes (string year, string month, short revision, string categoryCode, long node)
        {
            IList<ExpenseKindDBEntity> expenseKinds = null;

            #region 階層
            // This is an IList so matched rows can be removed from it; what remains are the codes
            // not yet found in any category.
            IList<ExpenseKindHierarchyOrderDBEntity> expenseKindCodes = null;
            IEnumerable<ExpenseKindCategoryDBEntity> expenseKindCategories = null;
            using (ExpenseKindDBLibrary library0 = new ExpenseKindDBLibrary (year, month
                , revision, categoryCode))
            using (ExpenseKindCategoryDBLibrary library1 = new ExpenseKindCategoryDBLibrary (year, month, revision))
            {
                // ToList copies the rows before library0 is disposed, and it gives the loop below
                // a list it can shrink.
                expenseKindCodes = library0.SelectHierarchyOrder (node).ToList ();
                expenseKindCategories = library1.Select ();
            }

            expenseKinds = new List<ExpenseKindDBEntity> ();
            // Example: order rows A with 2 and B with 1, where category X holds A and category Y
            // holds B. X adds A, Y adds B, the list then empties and the loop stops, and the
            // result is B then A. A code present in two categories is taken from the first one in
            // list order.
            foreach (var expenseKindCategory in expenseKindCategories)
            {
                using (ExpenseKindDBLibrary library2
                    = new ExpenseKindDBLibrary (year, month, revision, expenseKindCategory.ExpenseKindCategoryCode))
                {
                    // SelectMany with Where is an inner join on ExpenseKindCode. ToArray runs the
                    // join now, because removing from expenseKindCodes while Where still
                    // enumerates it would make List throw.
                    foreach (var p in library2.Select ()
                        .SelectMany (exp => expenseKindCodes.Where (x => x.ExpenseKindCode == exp.ExpenseKindCode)
                        , (exp, cd) => new { exp, cd }).ToArray ())
                    {
                        var expenseKind = p.exp;
                        expenseKind.ExpenseKindCategoryCode = expenseKindCategory.ExpenseKindCategoryCode;
                        expenseKind.DisplayOrder = p.cd.DisplayOrder;
                        expenseKind.HierarchyNode = node;
                        expenseKinds.Add (expenseKind);
                        // Removing the row keeps later categories from matching this code again,
                        // and it feeds the exit check below.
                        expenseKindCodes.Remove (p.cd);
                    }
                    // The check comes after each category, so an empty hierarchy still opens one
                    // file. The break leaves from inside the using, so library2 is still disposed.
                    if (!expenseKindCodes.Any ())
                        break;
                }
            }

            // OrderBy is stable, so ties in DisplayOrder keep the category order. Codes found in
            // no category are simply absent from the result.
            return expenseKinds.OrderBy (x => x.DisplayOrder).ToArray ();
            #endregion
        }

        /// <summary>
        /// 諸経費-条件.
        /// Select Expense Kind Conditions.
        /// </summary>
        /// <param name="expenseKindCode">諸経費コード Expense kind Code</param>
        public IEnumerable<ExpenseKindConditionExtensionDBEntity> SelectCondition (string expenseKindCode)
        {
            ExpenseKindDao dao = new ExpenseKindDao (this.Connection);
            return dao.SelectCondition (expenseKindCode);
        }
        /// <summary>
        /// 諸経費-条件-無効条件.
        /// Select disable conditions of the expense kind.
        /// </summary>
        /// <param name="expenseKindCode">諸経費コード Expense kind Code</param>
        public IEnumerable<ExpenseKindConditionDisableConditionDBEntity> SelectDisableCondition (string expenseKindCode)
        {
            ExpenseKindDao dao = new ExpenseKindDao (this.Connection);
            return dao.SelectDisableCondition (expenseKindCode);
        }
    }
}
