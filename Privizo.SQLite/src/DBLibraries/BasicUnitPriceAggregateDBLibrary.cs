/*
 * Reads the basic unit price aggregate categories and the links of own basic unit prices to them.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Opens its own connection to the aggregate master file. Both reads share that connection, and
    /// Dispose closes it.
    /// </summary>
    public sealed class BasicUnitPriceAggregateDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// A new BasicUnitPriceAggregateDBFile is built for each library, so the path reflects
        /// InitialDirectory at the time of construction.
        /// </summary>
        public BasicUnitPriceAggregateDBLibrary() : base(new BasicUnitPriceAggregateDBFile().DatabaseFilePath) { }

        /// <summary>
        /// Results pass through from the DAO unchanged. If they are lazily evaluated, read them
        /// before Dispose.
        /// </summary>
        public IEnumerable<BasicUnitPriceAggregateDBEntity> SelectBasicUnitPriceAggregates()
        {
            var dao = new BasicUnitPriceAggregateDao(Connection);
            return dao.Select();
        }

        public IEnumerable<OriginalBasicUnitPriceToAggregateDBEntity> SelectOriginalBasicUnitPricesToAggregates()
        {
            var dao = new OriginalBasicUnitPriceToAggregateDao(Connection);
            return dao.Select();
        }
    }
}
