/*
 * Groups the page elements found for each of ten document sections, such as the overview,
 * design-money, breakdown-table and price-table pages, so later readers can work section by
 * section. IsSuccess reports whether any section was found at all.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities
{
    internal class MimenixDobokuItakuXMLDesignDocumentsFormEntity
    {
        /// <summary>
        /// The sequences are kept as given and may be null; the individualUnitPriceGridPage
        /// parameter feeds IndividualUnitPriceGridPages.
        /// </summary>
        internal MimenixDobokuItakuXMLDesignDocumentsFormEntity(IEnumerable<XElement> overViewPages,
            IEnumerable<XElement> designMoneyPages,
            IEnumerable<XElement> expenseInformationPages,
            IEnumerable<XElement> itakuhiGridPages,
            IEnumerable<XElement>chokusetuGridPages,
            IEnumerable<XElement> shokeihiGridPages,
            IEnumerable<XElement> priceTablePages,
            IEnumerable<XElement> individualUnitPriceGridPage,
            IEnumerable<XElement>expensesStatementPages,
            IEnumerable<XElement> administrativeExpensesClassificationPages)
        {
            OverViewPages = overViewPages;
            DesignMoneyPages = designMoneyPages;
            ExpenseInformationPages = expenseInformationPages;
            ItakuhiGridPages = itakuhiGridPages;
            ChokusetuGridPages = chokusetuGridPages;
            ShokeihiGridPages = shokeihiGridPages;
            PriceTablePages = priceTablePages;
            IndividualUnitPriceGridPages = individualUnitPriceGridPage;
            ExpensesStatementPages = expensesStatementPages;
            AdministrativeExpensesClassificationPages = administrativeExpensesClassificationPages;
        }
        /// <summary>
        /// Returns true as soon as any one section has at least one page, checking the sections in
        /// declaration order, and false only when all ten are null or empty. A document where only
        /// PriceTablePages holds one element returns true at that check, even with no overview
        /// page.
        /// </summary>
        internal bool IsSuccess
        {
            get
            {
                // Any() enumerates the sequence, so a deferred query passed to the constructor
                // runs again on each read of IsSuccess.
                if (OverViewPages != null && OverViewPages.Any())
                    return true;
                if (DesignMoneyPages != null && DesignMoneyPages.Any())
                    return true;
                if (ExpenseInformationPages != null && ExpenseInformationPages.Any())
                    return true;
                if (ItakuhiGridPages != null && ItakuhiGridPages.Any())
                    return true;
                if (ChokusetuGridPages != null && ChokusetuGridPages.Any())
                    return true;
                if (ShokeihiGridPages != null && ShokeihiGridPages.Any())
                    return true;
                if (PriceTablePages != null && PriceTablePages.Any())
                    return true;
                if (IndividualUnitPriceGridPages != null && IndividualUnitPriceGridPages.Any())
                    return true;
                if (ExpensesStatementPages != null && ExpensesStatementPages.Any())
                    return true;
                // The last check returns its own result directly, giving false when no earlier
                // section matched.
                return AdministrativeExpensesClassificationPages != null &&
                    AdministrativeExpensesClassificationPages.Any();
            }
        }
        /// <summary>
        /// Private setters fix these sets after construction, though the sequences themselves are
        /// not copied.
        /// </summary>
        internal IEnumerable<XElement> OverViewPages { get; private set; }
        internal IEnumerable<XElement> DesignMoneyPages { get; private set; }
        internal IEnumerable<XElement> ExpenseInformationPages { get; private set; }
        internal IEnumerable<XElement> ItakuhiGridPages { get; private set; }
        internal IEnumerable<XElement> ChokusetuGridPages { get; private set; }
        internal IEnumerable<XElement> ShokeihiGridPages { get; private set; }
        internal IEnumerable<XElement> PriceTablePages { get; private set; }
        internal IEnumerable<XElement> IndividualUnitPriceGridPages { get; private set; }
        internal IEnumerable<XElement> ExpensesStatementPages { get; private set; }
        internal IEnumerable<XElement> AdministrativeExpensesClassificationPages { get; private set; }

    }
}
