/*
 * Drives the reading of one converted design document. The constructor hands the page XML and the
 * style XML to the splitter, which sorts pages into categories. It then records the sort and
 * passes each non-empty category to its own page reader, with all of them sharing one
 * configuration instance. Results are exposed as properties that are set only during construction.
 * If either input is null or the splitter reports failure, construction stops early and every
 * property stays null, so SuccessReadPage reports 0.
 */
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Reader
{
    internal class AHPDFXMLMimenixDobokuItakuSuidoReader : IReader
    {
        /// <summary>
        /// 設定
        /// </summary>
        private MimenixDobokuItakuSuidoReaderConf readerConf { get; } = new MimenixDobokuItakuSuidoReaderConf();

        /// <summary>
        /// コンストラクト
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="xElementStyle"></param>
        internal AHPDFXMLMimenixDobokuItakuSuidoReader(XElement xElement, XElement xElementStyle)
        {
            // Returning here leaves the reader without results instead of throwing; callers see
            // this as null properties and a SuccessReadPage of 0.
            if (xElement == null || xElementStyle == null) return;

            // フォルム化
            MimenixDobokuItakuSuidoXMLDesignDocumentsFormEntity splitXMLs = new XMLMimenixDobokuItakuSuidoDesignDocumentsFormSpliter().FormSplit(xElement, xElementStyle, readerConf);
            // IsSuccess is decided by the splitter's entity; on failure nothing is recorded, not
            // even the page sort.
            if (!splitXMLs.IsSuccess) return;
            // The page record is taken from the sort alone, before any page reader runs.
            XMLAssortmentPageData = Assortment(splitXMLs);

            // Each category is checked for null because the splitter creates a list only when the
            // first page falls into it, so a category with no pages arrives as null rather than
            // empty.
            if (splitXMLs.OverViewPages != null)
            {
                OverViewDocument = new MimenixDobokuItakuSuidoOverViewReader().GetOverViewDocuments(splitXMLs.OverViewPages, readerConf);
            }

            if (splitXMLs.DesignMoneyPages != null)
            {
                DesignMoneyDocument = new MimenixDobokuItakuSuidoDesignMoneyDocumentReader().GetDesignMoneyDocuments(splitXMLs.DesignMoneyPages, readerConf);
            }

            if (splitXMLs.HonitakuhiGridPages != null)
            {
                HonitakuhiGridPages = new MimenixDobokuItakuTreeDocumentReader().GetTreeDocuments(splitXMLs.HonitakuhiGridPages, readerConf);
            }
            
            if (splitXMLs.PriceTablePages != null)
            {
                // The price table reader is the only one that also receives the style XML.
                PriceTableDocumentElements = new MimenixDobokuItakuPriceTableDocumentReader().GetPriceTableDocuments(splitXMLs.PriceTablePages, xElementStyle, readerConf);
            }

            if (splitXMLs.IndividualUnitPriceGridPages != null)
            {
                IndividualUnitPriceGridDocuments = new MimenixDobokuItakuIindividualUnitPriceReader().GetIndividualUnitPriceGridDocuments(splitXMLs.IndividualUnitPriceGridPages, readerConf);
            }


        }

        /// <summary>
        /// 各仕分け終了時において、正常処理としてシェイプしたページ数を返却
        /// </summary>
        public int SuccessReadPage
        {
            get
            {
                if (XMLAssortmentPageData != null)
                {
                    // Sums the page counts of all seven sorted categories; for example, 2 overview
                    // pages and 5 price table pages with nothing else give 7.
                    return XMLAssortmentPageData.OverViewPages.Length + XMLAssortmentPageData.DesignMoneyPages.Length + XMLAssortmentPageData.HonitakuhiGridPages.Length + XMLAssortmentPageData.PriceTablePages.Length + XMLAssortmentPageData.IndividualUnitPriceGridPages.Length + XMLAssortmentPageData.ExpensesStatementPages.Length +XMLAssortmentPageData.AdministrativeExpensesClassificationPages.Length;
                }
                return 0;
            }
        }
        /// <summary>
        /// 仕分けページ情報のエンティティ
        /// </summary>
        public MimenixDobokuItakuSuidoAHPDFXMLPagesEntity XMLAssortmentPageData { get; private set; }

        #region IReader
        /// <summary>
        /// 概要書ドキュメントエンティティ
        /// </summary>
        public MimenixDobokuItakuSuidoOverViewDocumentEntity OverViewDocument { get; private set; }

        /// <summary>
        /// 設計金額内訳書ドキュメントエンティティ
        /// </summary>
        public MimenixDobokuItakuSuidoDesignMoneyDocumentEntity DesignMoneyDocument { get; private set; }


        /// <summary>
        /// 本体費のツリー型ドキュメントエンティティ
        /// </summary>
        public MimenixDobokuTreeDocumentEntity[] HonitakuhiGridPages { get; private set; }

        /// <summary>
        /// 明細ドキュメントエンティティ
        /// </summary>
        public MimenixDobokuPriceTableDocumentEntity[] PriceTableDocumentElements { get; private set; }

        /// <summary>
        /// 個別単価地グリッド書類エンティティ
        /// </summary>
        public MimenixDobokuIndividualUnitPriceGridDocumentEntity[] IndividualUnitPriceGridDocuments { get; private set; }

        /// <summary>
        /// 設計書内訳明細ドキュメントエンティティ
        /// </summary>
        public MimenixDobokuAdministrativeExpensesClassificationEntity[] AdministrativeExpensesClassifications { get; private set; }

        #endregion

        /// <summary>
        /// 仕分け済。
        /// </summary>
        /// <param name="splitXMLs"></param>
        /// <returns></returns>
        private MimenixDobokuItakuSuidoAHPDFXMLPagesEntity Assortment(MimenixDobokuItakuSuidoXMLDesignDocumentsFormEntity splitXMLs)
        {
            
            // Each category goes through the same helper, and the results are passed to the page
            // entity in the order its constructor takes them.
            var overViewPages  = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.OverViewPages);
            var designMoneyPages  = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.DesignMoneyPages);
            var honItakuhiGridPages  = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.HonitakuhiGridPages);
            var priceTablePages  = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.PriceTablePages);
            var individualUnitPriceGridPages  = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.IndividualUnitPriceGridPages);
            var expensesStatementPages  = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.ExpensesStatementPages);
            var administrativeExpensesClassificationPages  = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.AdministrativeExpensesClassificationPages);


            return new MimenixDobokuItakuSuidoAHPDFXMLPagesEntity(overViewPages,designMoneyPages,honItakuhiGridPages,priceTablePages,individualUnitPriceGridPages, expensesStatementPages, administrativeExpensesClassificationPages);
        }

    }
}
