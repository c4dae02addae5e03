/*
 * Groups the page elements of a design document by kind, as seven XElement sequences set once in
 * the constructor. IsSuccess reports whether any kind received at least one page. The sequences
 * are stored without copying, so deferred queries run again on every read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Entities
{
    internal class MimenixDobokuItakuSuidoXMLDesignDocumentsFormEntity
    {
        /// <summary>
        /// No argument is checked, and any of the seven sequences may be null or empty.
        /// </summary>
        internal MimenixDobokuItakuSuidoXMLDesignDocumentsFormEntity(IEnumerable<XElement> overViewPages, IEnumerable<XElement> designMoneyPages, IEnumerable<XElement> honitakuhiGridPages, IEnumerable<XElement> priceTablePages, IEnumerable<XElement> individualUnitPriceGridPage, IEnumerable<XElement> expensesStatementPages, IEnumerable<XElement> administrativeExpensesClassificationPages)
        {
            OverViewPages = overViewPages;
            DesignMoneyPages = designMoneyPages;
            HonitakuhiGridPages = honitakuhiGridPages;
            PriceTablePages = priceTablePages;
            IndividualUnitPriceGridPages = individualUnitPriceGridPage;
            ExpensesStatementPages = expensesStatementPages;
            AdministrativeExpensesClassificationPages = administrativeExpensesClassificationPages;
        }

        /// <summary>
        /// False only when all seven sequences are null or empty. For example, one element in
        /// PriceTablePages alone makes it true. Any stops at the first element, but a deferred
        /// query is rebuilt each time this property is read.
        /// </summary>
        internal bool IsSuccess
        {
            get
            {
                if ((OverViewPages == null || !OverViewPages.Any())
                    && (DesignMoneyPages == null || !DesignMoneyPages.Any())
                    && (HonitakuhiGridPages == null || !HonitakuhiGridPages.Any())
                    && (PriceTablePages == null || !PriceTablePages.Any())
                    && (IndividualUnitPriceGridPages == null || !IndividualUnitPriceGridPages.Any())
                    && (ExpensesStatementPages == null || !ExpensesStatementPages.Any())
                    && (AdministrativeExpensesClassificationPages == null || !AdministrativeExpensesClassificationPages.Any()))
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// 設計書ページプロパティです。
        /// </summary>
        internal IEnumerable<XElement> OverViewPages { get; private set; } = null;

        /// <summary>
        /// 委託代金額ページプロパティです。
        /// </summary>
        internal IEnumerable<XElement> DesignMoneyPages { get; private set; } = null;

        /// <summary>
        /// 委託費内訳ページリストプロパティです。
        /// </summary>
        internal IEnumerable<XElement> HonitakuhiGridPages { get; private set; } = null;

        /// <summary>
        /// 物価資料、特別単価表ページプロパティです。
        /// </summary>
        internal IEnumerable<XElement> PriceTablePages { get; private set; } = null;

        /// <summary>
        /// 個別登録単価一覧表ページリストプロパティです。
        /// </summary>
        internal IEnumerable<XElement> IndividualUnitPriceGridPages { get; private set; } = null;

        /// <summary>
        /// 諸経費計算書ページリストプロパティです。
        /// </summary>
        internal IEnumerable<XElement> ExpensesStatementPages { get; private set; } = null;

        /// <summary>
        /// 管理費区分金額一覧ページリストプロパティです。
        /// </summary>
        internal IEnumerable<XElement> AdministrativeExpensesClassificationPages { get; private set; } = null;
    }
}
