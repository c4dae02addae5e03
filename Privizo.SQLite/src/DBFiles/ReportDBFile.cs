/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Report file chosen by year, month, revision and a report category code. All four are passed
    /// unchanged to DBFilePath.GetReport without any checking here.
    /// </summary>
    public class ReportDBFile
    {
        public ReportDBFile(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode)
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetReport(reportYear, reportMonth, reportRevision, reportCategoryCode));
        }

        /// <summary>
        /// Get-only, set once by the constructor.
        /// </summary>
        public string DatabaseFilePath { get; }
    }
}
