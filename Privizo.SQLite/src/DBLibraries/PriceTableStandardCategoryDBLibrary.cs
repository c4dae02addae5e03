/*
 * Reads the price-table standard categories of one orderer.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Reads standard categories from the file of one version and orderer category, either as a
    /// sequence or as one entity by code. Each overload builds its own DAO on the same inherited
    /// Connection.
    /// </summary>
    public sealed class PriceTableStandardCategoryDBLibrary : BaseDBLibrary
    {
        public PriceTableStandardCategoryDBLibrary(string year, string month, short revision, string ordererCategoryCode) : base(new PriceTableStandardCategoryDBFile(year, month, revision, ordererCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// With no code, the DAO's parameterless Select returns a sequence of categories from this
        /// file.
        /// </summary>
        public IEnumerable<PriceTableStandardCategoryDBEntity> Select()
        {
            var dao = new PriceTableStandardCategoryDao(Connection);
            return dao.Select();
        }

        /// <summary>
        /// With a code, the overload returns a single entity instead of a sequence.
        /// </summary>
        public PriceTableStandardCategoryDBEntity Select(string standardCategoryCode)
        {
            var dao = new PriceTableStandardCategoryDao(Connection);
            return dao.Select(standardCategoryCode);
        }
    }
}
