/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class ConstructionPackageStandardCategoryDBFile
    {
        /// <summary>
        /// Only the orderer code follows the revision. Y, M, 2, O give
        /// InitialDirectory/ConstructionPackage/Y/M/2/O/ConstructionPackageStandardCategory.sqlite3,
        /// the parent of the folders ConstructionPackageDBFile uses for each standard code.
        /// </summary>
        public ConstructionPackageStandardCategoryDBFile(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode)
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetConstructionPackageStandardCategory(constructionPackageYear, constructionPackageMonth, constructionPackageRevision, constructionPackageOrdererCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
