/*
 * Holds the construction site page number and the rows read from that page. The rows use the
 * singular-named LorrimexKendoKigyotyoExpenseInformationByConstructionSiteEntity type, and the
 * splitter passes on only one such page.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoExpenseInformationByConstructionSiteDocumentEntity
    {
        internal LorrimexKendoKigyotyoExpenseInformationByConstructionSiteDocumentEntity(
            int page,
            IEnumerable<LorrimexKendoKigyotyoExpenseInformationByConstructionSiteEntity> expensesInformationByConstructionSiteItems)
        {
            Page = page;
            ExpensesInformationByConstructionSiteItems = expensesInformationByConstructionSiteItems;
        }

        internal int Page { get; private set; }
        internal IEnumerable<LorrimexKendoKigyotyoExpenseInformationByConstructionSiteEntity> ExpensesInformationByConstructionSiteItems { get; private set; }
    }
}
