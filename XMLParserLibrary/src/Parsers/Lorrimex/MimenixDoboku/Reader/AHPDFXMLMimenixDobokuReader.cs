/*
 * Builds the whole read result for one civil-engineering design document. A splitter sorts the XML
 * pages into page groups, and the constructor then hands each group that exists to its section
 * reader and stores the result in a read-only property. All of this runs once, in the constructor,
 * so every property is final when construction ends. A property stays null when its section was
 * absent or when the input could not be split. The page numbers of every group are also recorded,
 * so the number of pages read counts even groups that no section reader parses.
 */
using System.Xml.Linq;

using XMLParserLibrary.Core;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader
{
    /// <summary>
    /// 土木局工事発注用設計書
    /// </summary>
    internal class AHPDFXMLMimenixDobokuReader : IReader
    {
        /// <summary>
        /// One keyword configuration is shared by the splitter and every section reader, so
        /// headings matched while splitting and while reading come from the same settings.
        /// </summary>
        private MimenixDobokuReaderConf readerConf { get; } = new MimenixDobokuReaderConf();

        /// <summary>
        /// 土木局XML設計書Reader
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="xElementStyle"></param>
        internal AHPDFXMLMimenixDobokuReader(XElement xElement, XElement xElementStyle)
        {
            // A missing document or style element ends construction early, so every property stays
            // null and SuccessReadPage reports 0.
            if (xElement == null || xElementStyle == null) { return; }

            // Splitting must come first, because every later step reads only the page groups held
            // in split.
            var split = new MimenixDobokuXMLDesignDocumentsFormSpliter().FormSplit(xElement, xElementStyle, readerConf);
            // A failed split also leaves XMLAssortmentPageData null, and SuccessReadPage checks
            // that property to report 0.
            if (split.IsSuccess == false) { return; }

            //正常に読み取ったページをAssortment
            XMLAssortmentPageData = Assortment(split);

            //総括表
            if (split.OverViewPages != null)
            {
                // Each section is read only when its page group exists, and an absent group leaves
                // the property null rather than empty.
                OverViewDocument = new MimenixDobokuOverViewReader().GetOverViewDocuments(split.OverViewPages, readerConf);
            }

            //設計金額
            if (split.DesignMoneyPages != null)
            {
                DesignMoneyDocument = new MimenixDobokuDesignMoneyDocumentReader().GetDesignMoneyDocuments(split.DesignMoneyPages, readerConf);
            }

            //工事場所別工事費内訳書
            if (split.ExpenseInformationByConstructionSite != null)
            {
                ExpenseInformationByConstructionSite = new MimenixDobokuExpenseInformationByConstructionSiteReader().GetExpenseInformationByConstructionSite(split.ExpenseInformationByConstructionSite, readerConf);
            }

            //工種別代価表
            if (split.TreeGridPages != null)
            {
                TreeDocumentElements = new MimenixDobokuTreeDocumentReader().GetTreeDocuments(split.TreeGridPages, readerConf);
            }

            //単価表
            if (split.PriceTablePages != null)
            {
                // The price-table reader is the only section reader that also receives the style
                // element along with the pages.
                PriceTableDocumentElements = new MimenixDobokuPriceTableDocumentReader().GetPriceTableDocuments(split.PriceTablePages, xElementStyle, readerConf);
            }

            //人件費、運転経費等
            if (split.IndividualUnitPriceGridPages != null)
            {
                IndividualUnitPriceGridDocuments = new MimenixDobokuIindividualUnitPriceReader().GetIndividualUnitPriceGridDocuments(split.IndividualUnitPriceGridPages, readerConf);
            }
        }

        /// <summary>
        /// 正常に読み込んだページを記録
        /// </summary>
        /// <returns></returns>
        private MimenixDobokuAHPDFXMLPagesEntity Assortment(MimenixDobokuXMLDesignDocumentsFormEntity splitXMLs)
        {
            // Each page group is turned into the page numbers it covers by the same core helper,
            // so the entity records which pages landed in which group.
            var bid = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.BidPages);
            var overView = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.OverViewPages);
            var expenseInformationByConstructionSite = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.ExpenseInformationByConstructionSite);
            var designMoneyPages = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.DesignMoneyPages);
            var treeGridPages = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.TreeGridPages);
            var priceTablePages = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.PriceTablePages);
            var individualUnitPriceGridPages = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.IndividualUnitPriceGridPages);
            var machineBrazingMaterialSummaryGridPages = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.MachineBrazingMaterialSummaryGridPages);
            var expensesStatementPages = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.ExpensesStatementPages);
            var administrativeExpensesClassificationPages = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.AdministrativeExpensesClassificationPages);
            // Groups that no section reader here parses, such as the expenses statement and
            // administrative expenses pages, are still recorded, so they count toward
            // SuccessReadPage. Argument order matters: the design-money pages come before the
            // per-site expense pages, unlike the order of the locals above.
            return new MimenixDobokuAHPDFXMLPagesEntity(bid, overView, designMoneyPages, expenseInformationByConstructionSite, treeGridPages, priceTablePages,
                individualUnitPriceGridPages, machineBrazingMaterialSummaryGridPages, expensesStatementPages, administrativeExpensesClassificationPages);
        }

        /// <summary>
        /// 読み込んだページ数
        /// </summary>
        public int SuccessReadPage
        {
            get
            {
                if (XMLAssortmentPageData != null)
                {
                    // The total is the sum of every group's page count, so each array in the
                    // entity must be non-null; for example 2 overview pages, 1 design-money page
                    // and 4 tree pages give 7.
                    return XMLAssortmentPageData.BidPages.Length + XMLAssortmentPageData.OverViewPages.Length + XMLAssortmentPageData.DesignMoneyPages.Length +
                        XMLAssortmentPageData.ExpenseInformationByConstructionSite.Length + XMLAssortmentPageData.TreeGridPages.Length +
                        XMLAssortmentPageData.PriceTablePages.Length + XMLAssortmentPageData.IndividualUnitPriceGridPages.Length +
                        XMLAssortmentPageData.MachineBrazingMaterialSummaryGridPages.Length + XMLAssortmentPageData.ExpensesStatementPages.Length + XMLAssortmentPageData.AdministrativeExpensesClassificationPages.Length;
                }
                else
                {
                    // Zero covers both a null input and a failed split, since neither one sets
                    // XMLAssortmentPageData.
                    return 0;
                }
            }
        }

        /// <summary>
        /// XML Page Data
        /// </summary>
        public MimenixDobokuAHPDFXMLPagesEntity XMLAssortmentPageData { get; private set; } = null;

        /// <summary>
        /// 表紙
        /// </summary>
        public MimenixDobokuBidDocumentEntity BidDocument { get; private set; } = null;

        /// <summary>
        /// 総括表
        /// </summary>
        public MimenixDobokuOverViewDocumentEntity OverViewDocument { get; private set; } = null;

        /// <summary>
        /// 設計金額内訳書データ
        /// </summary>
        public MimenixDobokuDesignMoneyDocumentEntity DesignMoneyDocument { get; private set; } = null;

        /// <summary>
        /// 工事場所別内訳書データ
        /// </summary>
        public MimenixDobokuExpenseInformationByConstructionSiteEntity ExpenseInformationByConstructionSite { get; private set; } = null;

        /// <summary>
        /// 工種別代価表エレメント
        /// </summary>
        public MimenixDobokuTreeDocumentEntity[] TreeDocumentElements { get; private set; } = null;

        /// <summary>
        /// 単価表データ
        /// </summary>
        public MimenixDobokuPriceTableDocumentEntity[] PriceTableDocumentElements { get; private set; } = null;

        /// <summary>
        /// 個別単価表データ
        /// </summary>
        public MimenixDobokuIndividualUnitPriceGridDocumentEntity[] IndividualUnitPriceGridDocuments { get; private set; } = null;

        /// <summary>
        /// 機械器具設置歩掛
        /// </summary>
        public MimenixDobokuMachineBrazingMaterialSummaryGridDocumentElement[] MachineBrazingMaterialSummaryGridDocuments { get; private set; } = null;

        /// <summary>
        /// 各費の計算書
        /// </summary>
        public MimenixDobokuAdministrativeExpensesClassificationEntity[] AdministrativeExpensesClassifications { get; private set; } = null;
    }
}
