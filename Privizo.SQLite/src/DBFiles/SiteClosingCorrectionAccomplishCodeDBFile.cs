/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Takes no keys, so every instance resolves to the same file name, joined to whatever
    /// InitialDirectory holds at the moment the instance is created.
    /// </summary>
    public class SiteClosingCorrectionAccomplishCodeDBFile
    {
        public SiteClosingCorrectionAccomplishCodeDBFile()
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetSiteClosingCorrectionAccomplishCode());
        }

        public string DatabaseFilePath { get; }
    }
}
