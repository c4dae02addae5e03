/*
 * Reads a price-table orderer category of one version.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Looks up one orderer category by code in the orderer-category file of a given year, month
    /// and revision.
    /// </summary>
    public sealed class PriceTableOrdererCategoryDBLibrary : BaseDBLibrary
    {
        public PriceTableOrdererCategoryDBLibrary(string year, string month, short revision) : base(new PriceTableOrdererCategoryDBFile(year, month, revision).DatabaseFilePath) { }

        /// <summary>
        /// The version fixes the file at construction, and the code passed here picks the row
        /// inside it; the DAO returns one entity, not a list.
        /// </summary>
        public PriceTableOrdererCategoryDBEntity Select(string ordererCategoryCode)
        {
            var dao = new PriceTableOrdererCategoryDao(Connection);
            return dao.Select(ordererCategoryCode);
        }
    }
}
