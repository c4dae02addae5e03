/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Price-table file keyed by year, month, revision, orderer category and standard category, all
    /// forwarded unchanged to DBFilePath.GetPriceTable.
    /// </summary>
    public class PriceTableDBFile
    {
        public PriceTableDBFile(string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode, string priceTableStandardCategoryCode)
        {
            // The path is evaluated once in the constructor and the property never recomputes it,
            // so the instance keeps the directory that was current when it was created.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetPriceTable(priceTableYear, priceTableMonth, priceTableRevision, priceTableOrdererCategoryCode, priceTableStandardCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
