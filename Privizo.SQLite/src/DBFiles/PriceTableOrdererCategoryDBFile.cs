/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Keyed by version only: year, month and revision, with no category code.
    /// </summary>
    public class PriceTableOrdererCategoryDBFile
    {
        public PriceTableOrdererCategoryDBFile(string priceTableYear, string priceTableMonth, short priceTableRevision)
        {
            // As with the other master files, Path.Combine drops InitialDirectory if DBFilePath
            // returns a rooted path.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetPriceTableOrdererCategory(priceTableYear, priceTableMonth, priceTableRevision));
        }

        public string DatabaseFilePath { get; }
    }
}
