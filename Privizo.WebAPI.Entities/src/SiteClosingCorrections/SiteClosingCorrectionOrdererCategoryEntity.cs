/*
 * Sealed record naming one orderer category for a site closing correction version, given by year,
 * month and revision. Its EstimateAreaEnabled value is stored as an Int16.
 */
using System;

namespace Privizo.WebAPI.Entities.SiteClosingCorrections
{
    public sealed class SiteClosingCorrectionOrdererCategoryEntity : CommonColumnEntity
    {
        public string SiteClosingCorrectionYear { get; set; }

        public string SiteClosingCorrectionMonth { get; set; }

        public Int16 SiteClosingCorrectionRevision { get; set; }

        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        public string SiteClosingCorrectionOrdererCategoryName { get; set; }

        public Int16 EstimateAreaEnabled { get; set; }
    }
}
