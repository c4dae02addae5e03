/*
 * Holds one detail line of a construction package price table: its line number and page, name and
 * standard, several values recorded as upper and lower pairs, a composition rate, a display code,
 * a serial number and summary lines. All values except the two numbers are plain strings set once
 * by the internal constructor, so formatting and parsing are left to whoever reads the entity.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
    class LorrimexKendoPriceTableConstructionPackageDetailEntity {

        /// <summary>
        /// Each upper and lower pair is passed as two separate strings in that order, and the
        /// constructor stores them unchanged.
        /// </summary>
        internal LorrimexKendoPriceTableConstructionPackageDetailEntity(int detailLineNumber, int detailPage, string detailName
            , string detailStandard, string detailTokyoUnitPriceUpper, string detailTokyoUnitPriceLower, string detailCompositionRate
            , string detailAreaUnitPriceUpper, string detailAreaUnitPriceLower, string detailInfoUpper, string detailInfoLower
            , string displayCode, string serialNumber, IEnumerable<string> detailSummaries)
        {
            DetailLineNumber = detailLineNumber;
            DetailPage = detailPage;
            DetailName = detailName;
            DetailStandard = detailStandard;
            DetailTokyoUnitPriceUpper = detailTokyoUnitPriceUpper;
            DetailTokyoUnitPriceLower = detailTokyoUnitPriceLower;
            DetailCompositionRate = detailCompositionRate;
            DetailAreaUnitPriceUpper = detailAreaUnitPriceUpper;
            DetailAreaUnitPriceLower = detailAreaUnitPriceLower;
            DetailInfoUpper = detailInfoUpper;
            DetailInfoLower = detailInfoLower;
            DisplayCode = displayCode;
            SerialNumber = serialNumber;
            DetailSummaries = detailSummaries;
        }

        internal int DetailLineNumber { get; private set; }
        internal int DetailPage { get; private set; }
        internal string DetailName { get; private set; }
        internal string DetailStandard { get; private set; }
        internal string DetailTokyoUnitPriceUpper { get; private set; }
        internal string DetailTokyoUnitPriceLower { get; private set; }
        internal string DetailCompositionRate { get; private set; }
        internal string DetailAreaUnitPriceUpper { get; private set; }
        internal string DetailAreaUnitPriceLower { get; private set; }
        internal string DetailInfoUpper { get; private set; }
        internal string DetailInfoLower { get; private set; }
        internal string DisplayCode { get; private set; }
        internal string SerialNumber { get; private set; }
        /// <summary>
        /// Stored as the passed sequence, so a deferred query here would be re-evaluated on every
        /// enumeration.
        /// </summary>
        internal IEnumerable<string> DetailSummaries { get; private set; }
    }
}
