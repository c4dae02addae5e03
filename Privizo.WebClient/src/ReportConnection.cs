/*
 * Wraps the report endpoints, which use a shorter key of year, month and revision plus one
 * category code, with no orderer and standard split. Each method passes a relative path through
 * WebApi to Get, sends its arguments as an anonymous object and returns the task unawaited.
 */
using Privizo.WebAPI.Entities.Reports;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class ReportConnection : ConnectionBase
    {
        public Task<IList<ReportYearsEntity>> GetAllReportYears()
        {
            return Get<IList<ReportYearsEntity>>(this.WebApi("Report/GetAllReportYears"));
        }
        public Task<IList<ReportCategoryEntity>> GetAllReportCategories(string year, string month, short revision)
        {
            return Get<IList<ReportCategoryEntity>>(this.WebApi("Report/GetAllReportCategories"),
                new
                {
                    year, month, revision
                });
        }
        public Task<ReportYearsEntity> GetReportYears(string year, string month, short revision)
        {
            return Get<ReportYearsEntity>(this.WebApi("Report/GetReportYears"),
                new
                {
                    year, month, revision
                });
        }
        /// <summary>
        /// The categoryCode member takes its name from the parameter, so renaming the parameter
        /// changes the request.
        /// </summary>
        public Task<ReportCategoryEntity> GetReportCategory(string year, string month, short revision, string categoryCode)
        {
            return Get<ReportCategoryEntity>(this.WebApi("Report/GetReportCategory"),
                new
                {
                    year, month, revision, categoryCode
                });
        }
        /// <summary>
        /// Takes the same four values as GetReportCategory but returns the full report result.
        /// </summary>
        public Task<ReportResultEntity> GetReport(string year, string month, short revision, string categoryCode)
        {
            return Get<ReportResultEntity>(this.WebApi("Report/GetReport"),
                new
                {
                    year, month, revision, categoryCode
                });
        }
    }
}
