/*
 * Reads the links of basic unit prices to aggregate categories.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Gives the same result as BasicUnitPriceCommonDBLibrary.SelectBasicUnitPriceToAggregates, but
    /// in a library of its own, so its connection is opened and disposed separately.
    /// </summary>
    public sealed class BasicUnitPriceToAggregateDBLibrary : BaseDBLibrary
    {
        public BasicUnitPriceToAggregateDBLibrary(string year, string month, short revision, string categoryCode) : base(new BasicUnitPriceDBFile(year, month, revision, categoryCode).DatabaseFilePath) { }

        /// <summary>
        /// Returns all links in the file, with no filter by code.
        /// </summary>
        public IEnumerable<BasicUnitPriceToAggregateDBEntity> Select()
        {
            var dao = new BasicUnitPriceToAggregateDao(Connection);
            return dao.Select();
        }
    }
}
