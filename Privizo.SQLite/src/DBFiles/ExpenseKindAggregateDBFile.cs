/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class ExpenseKindAggregateDBFile
    {
        /// <summary>
        /// Y, M, 2 give InitialDirectory/ExpenseKindAggregate/Y/M/2/ExpenseKindAggregate.sqlite3. A
        /// null year or month makes Path.Combine throw ArgumentNullException, so no instance is
        /// created.
        /// </summary>
        public ExpenseKindAggregateDBFile(string expenseKindAggregateYear, string expenseKindAggregateMonth, short expenseKindAggregateRevision)
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetExpenseKindAggregate(expenseKindAggregateYear, expenseKindAggregateMonth, expenseKindAggregateRevision));
        }

        public string DatabaseFilePath { get; }
    }
}
