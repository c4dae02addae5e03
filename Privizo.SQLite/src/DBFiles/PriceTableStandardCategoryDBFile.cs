/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Version plus orderer category code, forwarded in that order to
    /// DBFilePath.GetPriceTableStandardCategory. The constructor does no checking, so null or empty
    /// codes go straight through.
    /// </summary>
    public class PriceTableStandardCategoryDBFile
    {
        public PriceTableStandardCategoryDBFile(string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode)
        {
            // Computed once and stored in a get-only property.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetPriceTableStandardCategory(priceTableYear, priceTableMonth, priceTableRevision, priceTableOrdererCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
