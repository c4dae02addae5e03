/*
 * Full path of the temporary licence file under SQLite:InitialUserDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class TemporaryLicenseDBFile
    {
        public string DatabaseFilePath { get; } = Path.Combine(SQLiteConfiguration.InitialUserDirectory, "TemporaryLicense.sqlite3");
    }
}
