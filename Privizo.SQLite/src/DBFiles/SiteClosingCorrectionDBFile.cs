/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Site-closing-correction file for one version and orderer category. The four values go
    /// unchanged to DBFilePath.GetSiteClosingCorrection.
    /// </summary>
    public class SiteClosingCorrectionDBFile
    {
        public SiteClosingCorrectionDBFile(string siteClosingCorrectionYear, string siteClosingCorrectionMonth, short siteClosingCorrectionRevision, string siteClosingCorrectionOrdererCategoryCode)
        {
            // Evaluated once, so an instance made before InitialDirectory changes keeps pointing
            // at the old folder.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetSiteClosingCorrection(siteClosingCorrectionYear, siteClosingCorrectionMonth, siteClosingCorrectionRevision, siteClosingCorrectionOrdererCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
