/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class BasicUnitPriceAggregateDBFile
    {
        public BasicUnitPriceAggregateDBFile()
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetBasicUnitPriceAggregate());
        }

        public string DatabaseFilePath { get; }
    }
}
