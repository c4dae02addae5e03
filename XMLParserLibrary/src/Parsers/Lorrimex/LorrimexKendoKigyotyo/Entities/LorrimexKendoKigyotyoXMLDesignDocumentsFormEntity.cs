/*
 * The result of the page split: page elements grouped by kind and passed on unchanged to the
 * readers of each form. Tree and price table pages keep the form number they were read with, such
 * as 4 or 6.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoXMLDesignDocumentsFormEntity
    {
        /// <summary>
        /// Parameter names differ from the properties they fill: designMoney sets DesignMoneyPage,
        /// and treeGridPage sets TreePages.
        /// </summary>
        internal LorrimexKendoKigyotyoXMLDesignDocumentsFormEntity(
            IEnumerable<XElement> bidPages,
            IEnumerable<XElement> titlePages,
            XElement designMoney,
            XElement expenseInformationByConstructionSitePage,
            IEnumerable<(XElement xElement, int styleNumber)> treeGridPage,
            IEnumerable<(XElement xElement, int styleNumber)> priceTablePages,
            IEnumerable<XElement> individualUnitPricePages,
            IEnumerable<XElement> conditionsRecordPages
        )
        {
            BidPages = bidPages;
            TitlePages = titlePages;
            DesignMoneyPage = designMoney;
            ExpenseInformationByConstructionSitePage = expenseInformationByConstructionSitePage;
            TreePages = treeGridPage;
            PriceTablePages = priceTablePages;
            IndividualUnitPricePages = individualUnitPricePages;
            ConditionsRecordPages = conditionsRecordPages;
        }
        /// <summary>
        /// Returns true as soon as any list has an element or either single page is set. Only when
        /// all of those are null or empty does the result depend on ConditionsRecordPages, which is
        /// tested only for null. An empty but non-null list therefore gives true, and null gives
        /// false.
        /// </summary>
        internal bool IsSuccess
        {
            get
            {
                if ((BidPages == null || !BidPages.Any()) &&
                (TitlePages == null || !TitlePages.Any()) &&
                (DesignMoneyPage == null &&
                ExpenseInformationByConstructionSitePage == null) &&
                (TreePages == null || !TreePages.Any()) &&
                (PriceTablePages == null || !PriceTablePages.Any()) &&
                (IndividualUnitPricePages == null || !IndividualUnitPricePages.Any()))
                {
                    return ConditionsRecordPages != null;
                }
                return true;
            }
        }
        internal IEnumerable<XElement> BidPages { get; private set; }
        internal IEnumerable<XElement> TitlePages { get; private set; }
        internal XElement DesignMoneyPage { get; private set; }
        internal XElement ExpenseInformationByConstructionSitePage { get; private set; }
        internal IEnumerable<(XElement xElement, int styleNumber)> TreePages { get; private set; }
        internal IEnumerable<(XElement xElement, int styleNumber)> PriceTablePages { get; private set; }
        internal IEnumerable<XElement> IndividualUnitPricePages { get; private set; }
        internal IEnumerable<XElement> ConditionsRecordPages { get; private set; }
    }
}
