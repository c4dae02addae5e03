/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Yardstick keys without the standard category code, forwarded in order to
    /// DBFilePath.GetYardstickStandardCategory.
    /// </summary>
    public class YardstickStandardCategoryDBFile
    {
        public YardstickStandardCategoryDBFile(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode)
        {
            // Path.Combine discards InitialDirectory if the returned part is rooted; otherwise the
            // file lies under InitialDirectory.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetYardstickStandardCategory(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
