/*
 * Names one report version by its string year, string month and Int16 revision.
 */
using System;

namespace Privizo.WebAPI.Entities.Reports
{
    public sealed class ReportYearsEntity : CommonColumnEntity
    {
        public string ReportYear { get; set; }

        public string ReportMonth { get; set; }

        public Int16 ReportRevision { get; set; }
    }
}
