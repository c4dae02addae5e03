/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class ExpenseKindCommonTableDBFile
    {
        /// <summary>
        /// For equal keys this uses the same folder as ExpenseKindDBFile and differs only in the
        /// file name. Y, M, 2, C give
        /// InitialDirectory/ExpenseKind/Y/M/2/C/ExpenseKindCommonTable.sqlite3.
        /// </summary>
        public ExpenseKindCommonTableDBFile(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode)
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetExpenseKindCommonTable(expenseKindYear, expenseKindMonth, expenseKindRevision, expenseKindCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
