/*
 * Places one report template inside one report, by report code and template code, for a given
 * report version and category. ConstitutionSequence is an Int16 sequence value.
 */
using System;

namespace Privizo.WebAPI.Entities.Reports
{
    public sealed class ReportConstitutionEntity : CommonColumnEntity
    {
        public string ReportYear { get; set; }

        public string ReportMonth { get; set; }

        public Int16 ReportRevision { get; set; }

        public string ReportCategoryCode { get; set; }

        public string ReportCode { get; set; }

        public string ReportTemplateCode { get; set; }

        public Int16 ConstitutionSequence { get; set; }
    }
}
