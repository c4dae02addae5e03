/*
 * Reads the units used in a basic unit price file.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Uses the same file as the other basic unit price libraries, through a connection of its own.
    /// </summary>
    public sealed class BasicUnitPriceListDBLibrary : BaseDBLibrary
    {
        public BasicUnitPriceListDBLibrary(string year, string month, short revision, string categoryCode) : base(new BasicUnitPriceDBFile(year, month, revision, categoryCode).DatabaseFilePath) { }

        /// <summary>
        /// Only the unit strings come back. OriginalBasicUnitPriceListDBLibrary.SelectUnitList does
        /// the same for the user file.
        /// </summary>
        public IEnumerable<string> SelectUnitList()
        {
            var dao = new BasicUnitPriceListDao(Connection);
            return dao.SelectUnitList();
        }
    }
}
