/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Yardstick file for one version, orderer category and standard category. There is no
    /// validation here, so null codes reach DBFilePath.GetYardstick as they are.
    /// </summary>
    public class YardstickDBFile
    {
        public YardstickDBFile(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // The resulting path is fixed for the life of the instance.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetYardstick(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
