/*
 * Holds a condition record page number together with the per-site rows read from that page. These
 * rows use the plural-named LorrimexKendoKigyotyoExpensesInformationByConstructionSiteEntity type,
 * not the singular-named type used by the construction site document entity.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoConditionsRecordByConstructionSiteEntity
    {
        internal LorrimexKendoKigyotyoConditionsRecordByConstructionSiteEntity(int page, IEnumerable<LorrimexKendoKigyotyoExpensesInformationByConstructionSiteEntity> expensesInformationByConstructionSiteItems)
        {
            Page = page;
            ExpensesInformationByConstructionSiteItems = expensesInformationByConstructionSiteItems;
        }

        internal int Page { get; private set; }
        internal IEnumerable<LorrimexKendoKigyotyoExpensesInformationByConstructionSiteEntity> ExpensesInformationByConstructionSiteItems { get; private set; }
    }
}
