/*
 * Reads the price-table hierarchy of one orderer and standard category.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Returns the price-table hierarchy rows from the price-table file picked by year, month,
    /// revision, orderer category and standard category.
    /// </summary>
    public sealed class PriceTableHierarchyDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// The five values only build the PriceTableDBFile path, and SelectAll takes no filter, so
        /// the file alone decides which rows come back.
        /// </summary>
        public PriceTableHierarchyDBLibrary(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) : base(new PriceTableDBFile(year, month, revision, ordererCategoryCode, standardCategoryCode).DatabaseFilePath) { }

        public IEnumerable<PriceTableHierarchyDBEntity> SelectAll()
        {
            var dao = new PriceTableHierarchyDao(Connection);
            return dao.SelectAll();
        }
    }
}
