/*
 * Sealed record naming one report category within a report version, given by year, month and
 * revision, with an Int64 display order.
 */
using System;

namespace Privizo.WebAPI.Entities.Reports
{
    public sealed class ReportCategoryEntity : CommonColumnEntity
    {
        public string ReportYear { get; set; }

        public string ReportMonth { get; set; }

        public Int16 ReportRevision { get; set; }

        public string ReportCategoryCode { get; set; }

        public string ReportCategoryName { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
