/*
 * Reads the unit conversions of a basic unit price.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Opens the basic unit price file for one version and category on its own connection.
    /// </summary>
    public sealed class BasicUnitPriceUnitConversionDBLibrary : BaseDBLibrary
    {
        public BasicUnitPriceUnitConversionDBLibrary(string year, string month, short revision, string categoryCode) : base(new BasicUnitPriceDBFile(year, month, revision, categoryCode).DatabaseFilePath) { }

        /// <summary>
        /// Unlike BasicUnitPriceCommonDBLibrary.SelectUnitConversions, a null from the DAO is
        /// returned as is, so callers must check for null.
        /// </summary>
        public IEnumerable<BasicUnitPriceUnitConversionDBEntity> Select(string basicUnitPriceCode)
        {
            var dao = new BasicUnitPriceUnitConversionDao(Connection);
            return dao.Select(basicUnitPriceCode);
        }
    }
}
