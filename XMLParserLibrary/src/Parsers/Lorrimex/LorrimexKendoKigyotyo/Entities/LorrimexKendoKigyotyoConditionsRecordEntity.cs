/*
 * Carries what was read from one condition record page: its page number, construction header
 * strings, and several sequences of title and condition pairs. All values are set in the
 * constructor, and nothing else in the class uses the private setters.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoConditionsRecordEntity
    {
        /// <summary>
        /// Each sequence argument is stored by reference without being copied, so a lazily built
        /// sequence is evaluated again on every read.
        /// </summary>
        internal LorrimexKendoKigyotyoConditionsRecordEntity(
            int page,
            string constructionNumber,
            string constructionName,
            string constructionSites,
            IEnumerable<(string expensesInformationCategory, IEnumerable<LorrimexKendoKigyotyoExpensesInformation> expensesInformationItems)> expensesInformationItemsGroups,
            IEnumerable<LorrimexKendoKigyotyoExpensesInformation> numericalStandards,
            string otherInformation,
            IEnumerable<LorrimexKendoKigyotyoExpensesInformation> otherExpensesInformationItems,
            IEnumerable<LorrimexKendoKigyotyoExpensesInformation> accumulationInformationItems,
            IEnumerable<QuoteUnitPriceInformation> quoteUnitPriceInformationItems,
            IEnumerable<QuoteYardstickInformation> quoteYardstickInformationItems)
        {
            Page = page;
            ConstructionNumber = constructionNumber;
            ConstructionName = constructionName;
            ConstructionSites = constructionSites;
            ExpensesInformationItemsGroups = expensesInformationItemsGroups;
            // Numerical standards, other expenses and accumulation items all reuse the same title
            // and condition pair type.
            NumericalStandards = numericalStandards;
            OtherInformation = otherInformation;
            OtherExpensesInformationItems = otherExpensesInformationItems;
            AccumulationInformationItems = accumulationInformationItems;
            QuoteUnitPriceInformationItems = quoteUnitPriceInformationItems;
            QuoteYardstickInformationItems = quoteYardstickInformationItems;
        }

        internal int Page { get; private set; }
        internal string ConstructionNumber { get; private set; }
        internal string ConstructionName { get; private set; }
        internal string ConstructionSites { get; private set; }
        /// <summary>
        /// Each element pairs a category string with the title and condition pairs listed under it.
        /// This keeps a grouping that the flat sequences do not have.
        /// </summary>
        internal IEnumerable<(string expensesInformationCategory, IEnumerable<LorrimexKendoKigyotyoExpensesInformation> expensesInformationItems)> ExpensesInformationItemsGroups { get; private set; }
        internal IEnumerable<LorrimexKendoKigyotyoExpensesInformation> NumericalStandards { get; private set; }
        internal string OtherInformation { get; private set; }
        internal IEnumerable<LorrimexKendoKigyotyoExpensesInformation> OtherExpensesInformationItems { get; private set; }
        internal IEnumerable<LorrimexKendoKigyotyoExpensesInformation> AccumulationInformationItems { get; private set; }
        internal IEnumerable<QuoteUnitPriceInformation> QuoteUnitPriceInformationItems { get; private set; }
        internal IEnumerable<QuoteYardstickInformation> QuoteYardstickInformationItems { get; private set; }
    }
}
