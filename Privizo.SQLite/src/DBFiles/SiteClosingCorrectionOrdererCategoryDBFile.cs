/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Version-level file: only year, month and revision select it, with no category code.
    /// </summary>
    public class SiteClosingCorrectionOrdererCategoryDBFile
    {
        public SiteClosingCorrectionOrdererCategoryDBFile(string siteClosingCorrectionYear, string siteClosingCorrectionMonth, short siteClosingCorrectionRevision)
        {
            // Path.Combine keeps InitialDirectory only when the DBFilePath result is relative; a
            // rooted result replaces it entirely.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetSiteClosingCorrectionOrdererCategory(siteClosingCorrectionYear, siteClosingCorrectionMonth, siteClosingCorrectionRevision));
        }

        public string DatabaseFilePath { get; }
    }
}
