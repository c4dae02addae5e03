/*
 * Sorts the pages of a converted document into title, tree and price-table lists. It decides by
 * page shape and by sign text read inside configured vertical bands. Each page goes to the first
 * list it fits, checking title, then tree, then grid, and a title page pulls the following page in
 * with it. Pages of neither expected shape, or that fit no list, are counted as unrecognised. If
 * the first ten pages are all unrecognised, the split is abandoned and
 * RentarixDobokuXMLDesignDocuments stays null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader
{
    class RentarixDobokuXMLDesignDocumentsFormSpliter
    {
        private const int ErrorThresholdPageNumber = 10;

        internal RentarixDobokuXMLDesignDocumentsFormSpliter(XElement xElement, RentarixDobokuReaderConf conf)
        {
            var startPages = xElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("page"));
            var xmlTotalNumber = 0;
            var unrecognizedPages = 0;
            var isErrorThreshold = false;

            var titlePages = new List<XElement>();
            var treePages = new List<XElement>();
            var gridPages = new List<XElement>();

            // The foreach consumes the ordered, merged output on the calling thread. The three
            // lists are therefore touched by one thread only, and pages arrive in document order.
            foreach (var page in startPages.AsParallel().AsOrdered())
            {
                ++xmlTotalNumber;

                if (!PageStyleDiscriminateUtility.IsMatchAspectRatio(page, conf.ExpectedHeight1, conf.ExpectedWidth1)
                    && !PageStyleDiscriminateUtility.IsMatchAspectRatio(page, conf.ExpectedHeight2, conf.ExpectedWidth2))
                {
                    ++unrecognizedPages;
                }
                else if (titlePages.Any(x => x.Equals(page)))
                {
                    continue;
                }
                else if (PageStyleDiscriminateUtility.IsMatchAspectRatio(page, conf.ExpectedHeight1, conf.ExpectedWidth1) && IsOverView(page))
                {
                    titlePages.Add(page);
                    // Takes the page whose number is one higher, and First throws if the title
                    // page is the last page.
                    titlePages.Add(startPages.First(x => AHPDFXMLReaderCore.GetXElementPage(x) == AHPDFXMLReaderCore.GetXElementPage(page) + 1));
                }
                else if(PageStyleDiscriminateUtility.IsMatchAspectRatio(page, conf.ExpectedHeight1, conf.ExpectedWidth1) 
                    && PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, null, conf.TreePagesSignLine_t, null, conf.TreePagesSignLine_b))
                        .Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.TreePagesSignRun)))
                {
                    treePages.Add(page);
                }
                else if(conf.PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPagesSignRuns.Any(x => PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, null, conf.PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPageSign_t, null, conf.PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPageSign_b)).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(x))))
                {
                    gridPages.Add(page);
                }
                else
                {
                    ++unrecognizedPages;
                }

                // This fires only when the tenth page counted is unrecognised and all nine before
                // it were too, so one recognised page among the first ten stops it for good. Pages
                // turned away by the shape check also raise unrecognizedPages and run the same test.
                if (xmlTotalNumber == ErrorThresholdPageNumber && unrecognizedPages == ErrorThresholdPageNumber)
                {
                    titlePages = null;
                    treePages = null;
                    gridPages = null;
                    isErrorThreshold = true;
                    break;
                }
            }

            if (!isErrorThreshold)
            {
                RentarixDobokuXMLDesignDocuments = new RentarixDobokuXMLDesignDocumentsFormEntity(titlePages, treePages, gridPages);
            }
        }

        /// <summary>
        /// Picks the table with the largest t, taking the first in document order on ties. The page
        /// counts as an overview only when that table has 13 columns and 2 rows.
        /// </summary>
        private bool IsOverView(XElement page)
        {
            var tables = page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));
            if (page == null || !tables.Any())
            {
                return false;
            }

            var tableElement = tables.First(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == tables.Max(y => double.Parse(y.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));

            var columnCount = int.Parse(tableElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("table-column-count")).Value);
            var rowCount = int.Parse(tableElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("table-row-count")).Value);

            return columnCount == 13 && rowCount == 2;
        }

        public RentarixDobokuXMLDesignDocumentsFormEntity RentarixDobokuXMLDesignDocuments { get; }
    }
}
