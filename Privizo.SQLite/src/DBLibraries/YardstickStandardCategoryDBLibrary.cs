/*
 * Reads the yardstick standard categories of one orderer.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Lists the yardstick standard categories in the file of one version and orderer category.
    /// </summary>
    public sealed class YardstickStandardCategoryDBLibrary : BaseDBLibrary
    {
        public YardstickStandardCategoryDBLibrary(string year, string month, short revision, string ordererCategoryCode) : base(new YardstickStandardCategoryDBFile(year, month, revision, ordererCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// Select forwards to the DAO's SelectList with no key, so the file opened is the only
        /// narrowing.
        /// </summary>
        public IEnumerable<YardstickStandardCategoryDBEntity> Select()
        {
            var dao = new YardstickStandardCategoryDao(Connection);
            return dao.SelectList();
        }
    }
}
