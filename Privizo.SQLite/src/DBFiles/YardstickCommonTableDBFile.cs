/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Takes the same five keys as YardstickDBFile but asks DBFilePath.GetYardstickCommonTable for
    /// the name, so both classes resolve from identical arguments.
    /// </summary>
    public class YardstickCommonTableDBFile
    {
        public YardstickCommonTableDBFile(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // Computed once at construction; later directory changes do not affect this instance.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetYardstickCommonTable(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
