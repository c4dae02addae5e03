/*
 * Store of the recently stacked basic unit prices and price tables (Entity Framework), in the user file RecentStackHistory.sqlite3.
 */
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBContexts.Bases;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBContexts
{
    public class RecentStackHistoryDbContext : BaseDBContext
    {
        /// <summary>
        /// Registers the table initializer before the first instance is created.
        /// </summary>
        static RecentStackHistoryDbContext()
        {
            Database.SetInitializer(new TablesInitializer<RecentStackHistoryDbContext>());
        }

        public RecentStackHistoryDbContext() : base("RecentStackHistory.sqlite3")
        {
        }

        /// <summary>
        /// Settings keyed by Sequence, each with a MaxItems count.
        /// </summary>
        public DbSet<BasicUnitPriceRecentStackHistorySettingDBEntity> BasicUnitPriceRecentStackHistorySettings { get; set; }

        /// <summary>
        /// Stacked basic unit prices. Code and Kind together are the key, so one code under two
        /// kinds makes two rows.
        /// </summary>
        public DbSet<BasicUnitPriceRecentStackedItemDBEntity> BasicUnitPriceRecentStackedItems { get; set; }

        /// <summary>
        /// Same shape as the basic-unit-price settings, but a separate table for price tables.
        /// </summary>
        public DbSet<PriceTableRecentStackHistorySettingDBEntity> PriceTableRecentStackHistorySettings { get; set; }

        public DbSet<PriceTableRecentStackedItemDBEntity> PriceTableRecentStackedItems { get; set; }

        /// <summary>
        /// The two settings tables share identical columns, as do the two item tables.
        /// LatestStackedDateTime is TEXT in SQLite and DateTime in the entity, so the provider
        /// converts it on read and write.
        /// </summary>
        protected override string CreateTablesSql =>
                "CREATE TABLE IF NOT EXISTS M_BasicUnitPriceRecentStackHistorySettings (Sequence INTEGER, MaxItems INTEGER, PRIMARY KEY (Sequence));" +
                "CREATE TABLE IF NOT EXISTS M_BasicUnitPriceRecentStackedItems (Code TEXT, DisplayCode TEXT, Kind INTEGER, LatestStackedDateTime TEXT, PRIMARY KEY (Code, Kind));" +
                "CREATE TABLE IF NOT EXISTS M_PriceTableRecentStackHistorySettings (Sequence INTEGER, MaxItems INTEGER, PRIMARY KEY (Sequence));" +
                "CREATE TABLE IF NOT EXISTS M_PriceTableRecentStackedItems (Code TEXT, DisplayCode TEXT, Kind INTEGER, LatestStackedDateTime TEXT, PRIMARY KEY (Code, Kind));";
    }
}
