/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class BasicUnitPriceCategoryDBFile
    {
        /// <summary>
        /// Year Y, month M and revision 2 give
        /// InitialDirectory/BasicUnitPrice/Y/M/2/BasicUnitPriceCategory.sqlite3. The get-only
        /// property is set once here, so the path never changes for the instance's life.
        /// </summary>
        public BasicUnitPriceCategoryDBFile(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision)
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetBasicUnitPriceCategory(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision));
        }

        public string DatabaseFilePath { get; }
    }
}
