/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class ConstructionPackageDBFile
    {
        /// <summary>
        /// This file shares its folder with the common-table file for the same five keys, and only
        /// the file name differs. Passing the standard code before the orderer code yields a
        /// different folder.
        /// </summary>
        public ConstructionPackageDBFile(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            // A null key makes Path.Combine throw ArgumentNullException before DatabaseFilePath is
            // set.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetConstructionPackage(constructionPackageYear, constructionPackageMonth, constructionPackageRevision, constructionPackageOrdererCategoryCode, constructionPackageStandardCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
