/*
 * Holds, for each page kind, the page numbers found for it as integer arrays, set once by the
 * internal constructor and read-only afterwards. The arrays are stored as passed, without copying,
 * so a caller that changes an array after construction changes what this entity reports. A kind
 * with no pages can be null.
 */
using Newtonsoft.Json.Linq;
using Privizo.Common.Format;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
    class LorrimexKendoAHPDFXMLPagesEntity
    {
        /// <summary>
        /// Arguments are taken in the same kind order as the form splitter's lists.
        /// </summary>
        internal LorrimexKendoAHPDFXMLPagesEntity(
            int[] bidPages,
            int[] titlePages,
            int[] treePages,
            int[] priceTablePages,
            int[] individualUnitPriceGridPages,
            int[] totalAmountSummaryTablePages,
            int[] totalAmountConstructionPackageMaterialPages)
        {
            BidPages = bidPages;
            TitlePages = titlePages;
            TreePages = treePages;
            PriceTablePages = priceTablePages;
            IndividualUnitPriceGridPages = individualUnitPriceGridPages;
            TotalAmountSummaryTablePages = totalAmountSummaryTablePages;
            TotalAmountConstructionPackageMaterialPages = totalAmountConstructionPackageMaterialPages;
        }

        internal int[] BidPages { get; private set; }
        internal int[] TitlePages { get; private set; }
        internal int[] TreePages { get; private set; }
        internal int[] PriceTablePages { get; private set; }
        internal int[] IndividualUnitPriceGridPages { get; private set; }
        internal int[] TotalAmountSummaryTablePages { get; private set; }
        internal int[] TotalAmountConstructionPackageMaterialPages { get; private set; }
    }
}
