/*
 * Full path of a user database file under SQLite:InitialUserDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public static class AutoDownloadSettingDBFile
    {
        public static string DatabaseFilePath => Path.Combine(SQLiteConfiguration.InitialUserDirectory, "AutoDownloadSetting.sqlite3");
    }
}
