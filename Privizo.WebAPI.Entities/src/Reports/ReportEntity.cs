/*
 * Sealed record naming one report in a report category for a given report version. It holds the
 * report's code, its name and an Int64 display order.
 */
using System;

namespace Privizo.WebAPI.Entities.Reports
{
    public sealed class ReportEntity : CommonColumnEntity
    {
        public string ReportYear { get; set; }

        public string ReportMonth { get; set; }

        public Int16 ReportRevision { get; set; }

        public string ReportCategoryCode { get; set; }

        public string ReportCode { get; set; }

        public string ReportName { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
