/*
 * Reads the templates of a report.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Lists the templates of one report code through ReportTemplateDao on the inherited
    /// Connection.
    /// </summary>
    public sealed class ReportTemplateDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// Builds its path with ReportDBFile from the same four arguments ReportDBLibrary uses, so
        /// templates are read from the report file.
        /// </summary>
        public ReportTemplateDBLibrary(string year, string month, short revision, string categoryCode) : base(new ReportDBFile(year, month, revision, categoryCode).DatabaseFilePath) { }

        public IEnumerable<ReportTemplateDBEntity> SelectFromReportCode(string reportCode)
        {
            var dao = new ReportTemplateDao(Connection);
            return dao.SelectFromReportCode(reportCode);
        }
    }
}
