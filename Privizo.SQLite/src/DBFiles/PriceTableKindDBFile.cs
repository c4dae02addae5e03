/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// Takes the same keys as PriceTableDBFile minus the standard category code.
    /// DBFilePath.GetPriceTableKind decides the file name.
    /// </summary>
    public class PriceTableKindDBFile
    {
        public PriceTableKindDBFile(string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode)
        {
            // The path is fixed at construction, so a later InitialDirectory change needs a new
            // instance to take effect.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetPriceTableKind(priceTableYear, priceTableMonth, priceTableRevision, priceTableOrdererCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
