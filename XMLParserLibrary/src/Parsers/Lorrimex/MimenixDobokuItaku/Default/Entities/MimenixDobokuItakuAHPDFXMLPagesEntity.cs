/*
 * Records, for each of ten document sections, the page numbers where that section was found,
 * mirroring the element sets held by MimenixDobokuItakuXMLDesignDocumentsFormEntity.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities
{
    internal class MimenixDobokuItakuAHPDFXMLPagesEntity
    {
        /// <summary>
        /// The arrays are stored by reference with no copy or null check, so a caller that later
        /// changes an array changes what this entity reports; the parameter
        /// individualUnitPriceGridPage feeds IndividualUnitPriceGridPages.
        /// </summary>
        internal MimenixDobokuItakuAHPDFXMLPagesEntity(int[] overViewPages, int[] designMoneyPages, int[] expenseInformationPages, int[] itakuhiGridPages, int[] chokusetuGridPages, int[] shokeihiGridPages, int[] priceTablePages, int[] individualUnitPriceGridPage, int[] expensesStatementPages, int[] administrativeExpensesClassificationPages)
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
        /// All setters are private, so the page lists can only be replaced by building a new
        /// entity.
        /// </summary>
        internal int[] OverViewPages { get; private set; }
        internal int[] DesignMoneyPages { get; private set; }
        internal int[] ExpenseInformationPages { get; private set; }
        internal int[] ItakuhiGridPages { get; private set; }
        internal int[] ChokusetuGridPages { get; private set; }
        internal int[] ShokeihiGridPages { get; private set; }
        internal int[] PriceTablePages { get; private set; }
        internal int[] IndividualUnitPriceGridPages { get; private set; }
        internal int[] ExpensesStatementPages { get; private set; }
        internal int[] AdministrativeExpensesClassificationPages { get; private set; }

    }
}
