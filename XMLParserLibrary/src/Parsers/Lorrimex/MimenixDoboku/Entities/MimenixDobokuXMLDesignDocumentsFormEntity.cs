/*
 * Gathers the page groups pulled out of one design-document XML as ten separate element sequences,
 * one for each kind of page, and reports whether anything was found at all. The constructor stores
 * each sequence as given, and the properties are never reassigned afterwards, so any of them may
 * be null or empty. IsSuccess is the only logic: it treats the form as read when at least one
 * group holds an element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    internal class MimenixDobokuXMLDesignDocumentsFormEntity
    {
        /// <summary>
        /// Arguments are stored without copying, so a deferred LINQ query passed in is rerun over
        /// its source on every later Any() or enumeration. The parameters treeGridPages and
        /// individualUnitPriceGridPages fill the plural properties TreeGridPages and
        /// IndividualUnitPriceGridPages.
        /// </summary>
        internal MimenixDobokuXMLDesignDocumentsFormEntity (IEnumerable<XElement> bidPages, IEnumerable<XElement> overViewPages, IEnumerable<XElement> designMoneyPages, IEnumerable<XElement> expenseInformationByConstructionSite, IEnumerable<XElement> treeGridPages, IEnumerable<XElement> priceTablePages, IEnumerable<XElement> individualUnitPriceGridPages, IEnumerable<XElement> machineBrazingMaterialSummaryGridPages, IEnumerable<XElement> expensesStatementPages, IEnumerable<XElement> administrativeExpensesClassificationPages)
        {
            this.BidPages = bidPages;
            this.OverViewPages = overViewPages;
            this.DesignMoneyPages = designMoneyPages;
            this.ExpenseInformationByConstructionSite = expenseInformationByConstructionSite;
            this.TreeGridPages = treeGridPages;
            this.PriceTablePages = priceTablePages;
            this.IndividualUnitPriceGridPages = individualUnitPriceGridPages;
            this.MachineBrazingMaterialSummaryGridPages = machineBrazingMaterialSummaryGridPages;
            this.ExpensesStatementPages = expensesStatementPages;
            this.AdministrativeExpensesClassificationPages = administrativeExpensesClassificationPages;
        }

        /// <summary>
        /// True when any one of the ten groups is non-null and holds at least one element; the
        /// checks stop at the first that succeeds. For example, a form with only one
        /// expenses-statement page still succeeds, while one whose groups are all null or empty
        /// does not.
        /// </summary>
        internal bool IsSuccess
        {
            get
            {
                // Each null test must come before Any(), because Enumerable.Any throws
                // ArgumentNullException on a null source.
                return ((this.BidPages != null && this.BidPages.Any())
                      || (this.OverViewPages != null && this.OverViewPages.Any())
                      || (this.DesignMoneyPages != null && this.DesignMoneyPages.Any())
                      || (this.ExpenseInformationByConstructionSite != null && this.ExpenseInformationByConstructionSite.Any())
                      || (this.TreeGridPages != null && this.TreeGridPages.Any())
                      || (this.PriceTablePages != null && this.PriceTablePages.Any())
                      || (this.IndividualUnitPriceGridPages != null && this.IndividualUnitPriceGridPages.Any())
                      || (this.MachineBrazingMaterialSummaryGridPages != null && this.MachineBrazingMaterialSummaryGridPages.Any())
                      || (this.ExpensesStatementPages != null && this.ExpensesStatementPages.Any())
                      || (this.AdministrativeExpensesClassificationPages != null && this.AdministrativeExpensesClassificationPages.Any())
                      );
            }
        }

        /// <summary>
        /// Null is kept as is, so other readers of these properties must check for it the way
        /// IsSuccess does.
        /// </summary>
        internal IEnumerable<XElement> BidPages { get; private set; }
        internal IEnumerable<XElement> OverViewPages { get; private set; }
        internal IEnumerable<XElement> DesignMoneyPages { get; private set; }
        internal IEnumerable<XElement> ExpenseInformationByConstructionSite { get; private set; }
        internal IEnumerable<XElement> TreeGridPages { get; private set; }
        internal IEnumerable<XElement> PriceTablePages { get; private set; }
        internal IEnumerable<XElement> IndividualUnitPriceGridPages { get; private set; }
        internal IEnumerable<XElement> MachineBrazingMaterialSummaryGridPages { get; private set; }
        internal IEnumerable<XElement> ExpensesStatementPages { get; private set; }
        internal IEnumerable<XElement> AdministrativeExpensesClassificationPages { get; private set; }
    }
}
