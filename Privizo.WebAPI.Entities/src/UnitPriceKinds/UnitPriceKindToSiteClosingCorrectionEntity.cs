/*
 * Ties one unit price kind, given by district code, year, month and revision, to a site closing
 * correction version pinned by its own year, month and revision. It also carries the orderer
 * category code and name used for that version.
 */
using System;

namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    public class UnitPriceKindToSiteClosingCorrectionEntity
    {
        public string UnitPriceDistrictCode { get; set; }

        public string UnitPriceYear { get; set; }

        public string UnitPriceMonth { get; set; }

        public Int16 UnitPriceRevision { get; set; }

        public string SiteClosingCorrectionYear { get; set; }

        public string SiteClosingCorrectionMonth { get; set; }

        public Int16 SiteClosingCorrectionRevision { get; set; }

        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        public string SiteClosingCorrectionOrdererCategoryName { get; set; }
    }
}
