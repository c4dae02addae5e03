/*
 * Reads a basic unit price category of one version.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// One file per year, month and revision; the category code then picks a single row within that
    /// file.
    /// </summary>
    public sealed class BasicUnitPriceCategoryDBLibrary : BaseDBLibrary
    {
        public BasicUnitPriceCategoryDBLibrary(string year, string month, short revision) : base(new BasicUnitPriceCategoryDBFile(year, month, revision).DatabaseFilePath) { }

        /// <summary>
        /// Returns whatever the DAO yields for the code. No null substitution is done here, unlike
        /// the list reads in BasicUnitPriceCommonDBLibrary.
        /// </summary>
        public BasicUnitPriceCategoryDBEntity Select(string categoryCode)
        {
            var dao = new BasicUnitPriceCategoryDao(Connection);
            return dao.Select(categoryCode);
        }
    }
}
