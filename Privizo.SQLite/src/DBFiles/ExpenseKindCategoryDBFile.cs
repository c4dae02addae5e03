/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class ExpenseKindCategoryDBFile
    {
        /// <summary>
        /// The file sits in the ExpenseKind tree rather than in one of its own. Y, M, 2 give
        /// InitialDirectory/ExpenseKind/Y/M/2/ExpenseKindCategory.sqlite3, one level above the
        /// per-category files.
        /// </summary>
        public ExpenseKindCategoryDBFile(string expenseKindYear, string expenseKindMonth, short expenseKindRevision)
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetExpenseKindCategory(expenseKindYear, expenseKindMonth, expenseKindRevision));
        }

        public string DatabaseFilePath { get; }
    }
}
