/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Stack-area file for a version and orderer category. The name is produced by
    /// DBFilePath.GetStackArea.
    /// </summary>
    public class StackAreaDBFile
    {
        public StackAreaDBFile(string stackAreaYear, string stackAreaMonth, short stackAreaRevision, string stackAreaOrdererCategoryCode)
        {
            // Stored once in the get-only property, which never recomputes the path.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetStackArea(stackAreaYear, stackAreaMonth, stackAreaRevision, stackAreaOrdererCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
