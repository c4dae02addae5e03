/*
 * Holds three groups of page elements taken from a design document and reports through IsSuccess
 * whether any group contains an element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities
{
    internal class RentarixDobokuXMLDesignDocumentsFormEntity
    {
        /// <summary>
        /// Sequences are stored as passed, with no null check or copy; a null group is allowed and
        /// IsSuccess treats it as empty.
        /// </summary>
        internal RentarixDobokuXMLDesignDocumentsFormEntity(IEnumerable<XElement> titlePages
            , IEnumerable<XElement> treeGridPage
            , IEnumerable<XElement> priceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPages)
        {
            TitlePages = titlePages;
            TreePages = treeGridPage;
            PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPages = priceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPages;
        }

        /// <summary>
        /// True when at least one group is non-null and non-empty: title null, tree empty and one
        /// price element gives true; all three null or empty gives false.
        /// </summary>
        internal bool IsSuccess => !(TitlePages is null || !TitlePages.Any()) || !(TreePages is null || !TreePages.Any()) || !(PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPages is null || !PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPages.Any());

        internal IEnumerable<XElement> TitlePages { get; private set; }

        internal IEnumerable<XElement> TreePages { get; private set; }

        internal IEnumerable<XElement> PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPages { get; private set; }
    }
}
