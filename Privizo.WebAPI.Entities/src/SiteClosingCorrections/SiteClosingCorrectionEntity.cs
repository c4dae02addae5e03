/*
 * Holds the display names and icon file names for the market unit price correction and the
 * standard unit price correction of one site closing section. The section belongs to a correction
 * version, given by year, month and revision, and to an orderer category code.
 */
using System;

namespace Privizo.WebAPI.Entities.SiteClosingCorrections
{
    public class SiteClosingCorrectionEntity : CommonColumnEntity
    {
        public string SiteClosingCorrectionYear { get; set; }

        public string SiteClosingCorrectionMonth { get; set; }

        public Int16 SiteClosingCorrectionRevision { get; set; }

        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        public Int16 SiteClosingSection { get; set; }

        public string MarketUnitPriceCorrectionDisplayName { get; set; }

        public string MarketUnitPriceCorrectionIconFileName { get; set; }

        public string StandardUnitPriceCorrectionDisplayName { get; set; }

        public string StandardUnitPriceCorrectionIconFileName { get; set; }
    }
}
