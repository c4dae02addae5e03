/*
 * Sealed record for one report template, holding its code, name, a ReportTemplateType value and
 * its data as a string. IsHasData is false unless it is set.
 */
using Privizo.Types;
using System;

namespace Privizo.WebAPI.Entities.Reports
{
    public sealed class ReportTemplateEntity : CommonColumnEntity
    {
        public string ReportTemplateCode { get; set; }

        public string ReportTemplateName { get; set; }

        public ReportTemplateType ReportTemplateType { get; set; }

        public string ReportTemplateData { get; set; }

        public Boolean IsHasData { get; set; }
    }
}
