/*
 * Reads a site-closing correction orderer category of one version.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Looks up one site-closing correction orderer category by code in the file of a given year,
    /// month and revision.
    /// </summary>
    public sealed class SiteClosingCorrectionOrdererCategoryDBLibrary : BaseDBLibrary
    {
        public SiteClosingCorrectionOrdererCategoryDBLibrary(string year, string month, short revision) : base(new SiteClosingCorrectionOrdererCategoryDBFile(year, month, revision).DatabaseFilePath) { }

        /// <summary>
        /// The version picks the file at construction and the code picks the row; the DAO returns
        /// one entity, not a list.
        /// </summary>
        public SiteClosingCorrectionOrdererCategoryDBEntity Select(string ordererCategoryCode)
        {
            var dao = new SiteClosingCorrectionOrdererCategoryDao(Connection);
            return dao.Select(ordererCategoryCode);
        }
    }
}
