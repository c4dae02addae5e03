/*
 * Reads the reports of one report category.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Returns the reports of one report category and version from the file ReportDBFile builds.
    /// </summary>
    public sealed class ReportDBLibrary : BaseDBLibrary
    {
        public ReportDBLibrary(string year, string month, short revision, string categoryCode) : base(new ReportDBFile(year, month, revision, categoryCode).DatabaseFilePath) { }

        /// <summary>
        /// SelectAll takes no filter, so the file chosen by the constructor is the only narrowing.
        /// </summary>
        public IEnumerable<ReportDBEntity> SelectAll()
        {
            var dao = new ReportDao(Connection);
            return dao.SelectAll();
        }
    }
}
