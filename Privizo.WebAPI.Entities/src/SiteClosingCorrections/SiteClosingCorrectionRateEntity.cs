/*
 * Gives the correction rate for one accomplish code and one correction kind in a site closing
 * section of a correction version and orderer category. The rate is a Decimal, so a value such as
 * 0.1 stays exact.
 */
using System;

namespace Privizo.WebAPI.Entities.SiteClosingCorrections
{
    public class SiteClosingCorrectionRateEntity : CommonColumnEntity
    {
        public string SiteClosingCorrectionYear { get; set; }

        public string SiteClosingCorrectionMonth { get; set; }

        public Int16 SiteClosingCorrectionRevision { get; set; }

        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        public Int16 SiteClosingSection { get; set; }

        public string AccomplishCode { get; set; }

        public Int16 CorrectionKindSequence { get; set; }

        public Decimal CorrectionRate { get; set; }
    }
}
