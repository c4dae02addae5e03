/*
 * Describes one correction applied to basic unit prices. It is keyed by a site closing correction
 * version, an orderer category, a section and a kind sequence, and holds a display name, an icon
 * file name, an Int32 target and a rounding formula.
 */
using System;

namespace Privizo.WebAPI.Entities.SiteClosingCorrections
{
    public class SiteClosingBasicUnitPriceCorrectionEntity : CommonColumnEntity
    {
        public string SiteClosingCorrectionYear { get; set; }

        public string SiteClosingCorrectionMonth { get; set; }

        public Int16 SiteClosingCorrectionRevision { get; set; }

        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        public Int16 SiteClosingSection { get; set; }

        public Int16 CorrectionKindSequence { get; set; }

        public Int16 TargetBasicUnitPriceType { get; set; }

        public string CorrectionDisplayName { get; set; }

        public string CorrectionIconFileName { get; set; }

        public Int32 CorrectionTarget { get; set; }

        /// <summary>
        /// The formula is kept as plain text; nothing in this type parses or checks it.
        /// </summary>
        public string UnitPriceRoundFormula { get; set; }
    }
}
