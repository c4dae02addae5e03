/*
 * Lists one accomplish code under a site closing correction version, an orderer category and a
 * section. It gives the code's Int16 order, a local display name and an Int16 DefaultSetting
 * value.
 */
using System;

namespace Privizo.WebAPI.Entities.SiteClosingCorrections
{
    public class SiteClosingCorrectionAccomplishEntity : CommonColumnEntity
    {
        public string SiteClosingCorrectionYear { get; set; }

        public string SiteClosingCorrectionMonth { get; set; }

        public Int16 SiteClosingCorrectionRevision { get; set; }

        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        public Int16 SiteClosingSection { get; set; }

        public string AccomplishCode { get; set; }

        public Int16 AccomplishOrder { get; set; }

        public string LocalAccomplishName { get; set; }

        public Int16 DefaultSetting { get; set; }
    }
}
