/*
 * Reads the detail rows of a basic unit price.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Opens the same basic unit price file as BasicUnitPriceCommonDBLibrary, on a separate
    /// connection that Dispose closes.
    /// </summary>
    public sealed class BasicUnitPriceDetailDBLibrary : BaseDBLibrary
    {
        public BasicUnitPriceDetailDBLibrary(string year, string month, short revision, string categoryCode) : base(new BasicUnitPriceDBFile(year, month, revision, categoryCode).DatabaseFilePath) { }

        /// <summary>
        /// The list passes through from the DAO unchanged, with no null-to-empty substitution
        /// applied.
        /// </summary>
        public IEnumerable<BasicUnitPriceDetailDBEntity> Select(string basicUnitPriceCode)
        {
            var dao = new BasicUnitPriceDetailDao(Connection);
            return dao.SelectList(basicUnitPriceCode);
        }
    }
}
