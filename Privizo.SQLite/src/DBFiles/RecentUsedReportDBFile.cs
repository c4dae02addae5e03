/*
 * Full path of a user database file under SQLite:InitialUserDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public static class RecentUsedReportDBFile
    {
        public static string DatabaseFilePath => Path.Combine(SQLiteConfiguration.InitialUserDirectory, "RecentUsedReport.sqlite3");
    }
}
