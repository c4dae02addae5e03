// Stand-in for GrapeCity ActiveReports' ReportCombiner (the library is not served here): joins
// reports one after another into a new report; the parts keep their own data sets.
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
    public class LocationOptions
    {
        public string Gap { get; set; }
    }

    public class ReportCombiner
    {
        private readonly List<PageReport> reports = new List<PageReport>();

        public string DefaultStep { get; set; }

        public void AddReport(PageReport report, LocationOptions options)
        {
            reports.Add(report);
        }

        public PageReport BuildReport()
        {
            var combined = new PageReport();
            combined.Parts.AddRange(reports);
            return combined;
        }
    }
}
