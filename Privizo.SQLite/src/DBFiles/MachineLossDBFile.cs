/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class MachineLossDBFile
    {
        /// <summary>
        /// Y, M, 2 and category C give InitialDirectory/MachineLoss/Y/M/2/C/MachineLoss.sqlite3.
        /// InitialDirectory is read once here, so a later change to it does not alter this
        /// instance's path.
        /// </summary>
        public MachineLossDBFile(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode)
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetMachineLoss(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
