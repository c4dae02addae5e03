/*
 * Names one correction kind, identified by CorrectionKindSequence, within a site closing section
 * of a correction version and orderer category. The rate, basic unit price and expense correction
 * rows carry the same sequence field.
 */
using System;

namespace Privizo.WebAPI.Entities.SiteClosingCorrections
{
    public class SiteClosingCorrectionKindEntity : CommonColumnEntity
    {
        public string SiteClosingCorrectionYear { get; set; }

        public string SiteClosingCorrectionMonth { get; set; }

        public Int16 SiteClosingCorrectionRevision { get; set; }

        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        public Int16 SiteClosingSection { get; set; }

        public Int16 CorrectionKindSequence { get; set; }

        public string CorrectionKindName { get; set; }
    }
}
