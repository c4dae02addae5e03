/*
 * Reads the price-table kind of one orderer.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Returns one price-table kind entity from the kind file of a given version and orderer
    /// category.
    /// </summary>
    public sealed class PriceTableKindDBLibrary : BaseDBLibrary
    {
        public PriceTableKindDBLibrary(string year, string month, short revision, string ordererCategoryCode) : base(new PriceTableKindDBFile(year, month, revision, ordererCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// Select passes no key to the DAO, so the file opened by the constructor is the only thing
        /// that picks the result.
        /// </summary>
        public PriceTableKindDBEntity Select()
        {
            var dao = new PriceTableKindDao(Connection);
            return dao.Select();
        }
    }
}
