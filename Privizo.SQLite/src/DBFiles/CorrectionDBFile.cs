/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class CorrectionDBFile
    {
        /// <summary>
        /// The folder and the file share the name Correction. Y, M, 2 give
        /// InitialDirectory/Correction/Y/M/2/Correction.sqlite3, and the revision is written
        /// unpadded, so 2 never becomes 02.
        /// </summary>
        public CorrectionDBFile(string correctionYear, string correctionMonth, short correctionRevision)
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetCorrection(correctionYear, correctionMonth, correctionRevision));
        }

        public string DatabaseFilePath { get; }
    }
}
