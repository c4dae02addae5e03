/*
 * Returns reports, their template constitution rows and the templates together; each list stays
 * null until it is assigned.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.Reports
{
    public class ReportResultEntity
    {
        public IList<ReportEntity> Reports { get; set; }

        public IList<ReportConstitutionEntity> ReportConstitutions { get; set; }

        public IList<ReportTemplateEntity> ReportTemplates { get; set; }
    }
}
