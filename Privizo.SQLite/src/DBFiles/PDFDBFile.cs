/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class PDFDBFile
    {
        public PDFDBFile()
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetPDF());
        }

        public string DatabaseFilePath { get; }
    }
}
