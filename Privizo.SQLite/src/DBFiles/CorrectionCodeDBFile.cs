/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class CorrectionCodeDBFile
    {
        public CorrectionCodeDBFile()
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetCorrectionCode());
        }

        public string DatabaseFilePath { get; }
    }
}
