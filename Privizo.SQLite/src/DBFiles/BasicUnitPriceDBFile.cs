/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class BasicUnitPriceDBFile
    {
        /// <summary>
        /// The category code adds one folder below the revision. Y, M, 2 and code C give
        /// InitialDirectory/BasicUnitPrice/Y/M/2/C/BasicUnitPrice.sqlite3, one level under the
        /// folder holding BasicUnitPriceCategory.sqlite3.
        /// </summary>
        public BasicUnitPriceDBFile(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetBasicUnitPrice(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
