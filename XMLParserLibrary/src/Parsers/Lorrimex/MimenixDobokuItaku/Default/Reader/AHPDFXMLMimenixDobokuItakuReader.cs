/*
 * Reads one design-document XML into typed results in a single constructor pass. The constructor
 * hands one configuration object to a splitter, which sorts every page into a list for its kind.
 * It keeps the page numbers of those lists as a summary, then passes each non-null list to the
 * reader for that kind. All results are exposed through properties with private setters, so
 * nothing changes after construction. A property whose pages were not found stays null, and every
 * property stays null when the input is null or the split fails.
 */
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader
{
    /// <summary>
    /// Implements IReader with all work done in the constructor, so callers only read properties
    /// once the object exists.
    /// </summary>
    internal class AHPDFXMLMimenixDobokuItakuReader:IReader
        
    {
        /// <summary>
        /// MimenixDobokuItakuReaderConf 変数宣言
        /// </summary>
        private MimenixDobokuItakuReaderConf readerConf { get; } = new MimenixDobokuItakuReaderConf();
        
        /// <summary>
        /// 設計書のXmlをページ単位で仕分けして各ドキュメントを読み取る
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="xElementStyle"></param>
        internal AHPDFXMLMimenixDobokuItakuReader(XElement xElement, XElement xElementStyle)
        {
            //NULLは調査するにも記録するにも意味が無い
            if (xElement == null || xElementStyle == null) return;

            //Xmlを読み取るのに必要な情報をまとめます。
            MimenixDobokuItakuReaderConf conf = readerConf;

            //仕分けを行ってどこにどのページがあるのかを見つける作業をして結果を返します。
            MimenixDobokuItakuXMLDesignDocumentsFormEntity splitXMLs = new XMLMimenixDobokuItakuDesignDocumentsFormSpliter().FormSplit(xElement, xElementStyle, conf);
            
            //nullや失敗の場合は何もしない
            if (!splitXMLs.IsSuccess)
            {
                // Returning before Assortment leaves XMLAssortmentPageData null, which is why
                // SuccessReadPage reports 0 after a failed split.
                return;
            }

            //AHPDFXMLPagesEntity型にキャストしてゆく
            XMLAssortmentPageData = Assortment(splitXMLs);
            
            //該当する結果のみを取る
            //見つからなかったら nullかArray0が渡される可能性があります。
            if (splitXMLs.OverViewPages != null)
            {
                // Each reader below runs only when its page list is non-null, so a kind the
                // splitter never found leaves its property null rather than empty.
                MimenixDobokuItakuOverViewReader overViewReader = new MimenixDobokuItakuOverViewReader();
                OverViewDocument = overViewReader.GetOverViewDocuments(splitXMLs.OverViewPages, conf);
            }

            if (splitXMLs.DesignMoneyPages != null)
            {
                // The splitter's lists are read here in the same configuration object context, so
                // the design money reader sees exactly the pages the splitter filed under that
                // kind.
                MimenixDobokuItakuDesignMoneyDocumentReader reader = new MimenixDobokuItakuDesignMoneyDocumentReader();
                DesignMoneyDocument = reader.GetDesignMoneyDocuments(splitXMLs.DesignMoneyPages, conf);
            }

            if (splitXMLs.ExpenseInformationPages != null)
            {
                MimenixDobokuItakuExpenseInformationReader reader = new MimenixDobokuItakuExpenseInformationReader();
                ExpenseInformationDocument = reader.GetExpenseInformationDocuments(splitXMLs.ExpenseInformationPages, conf);
            }

            // The three breakdown kinds share one tree reader type, but each gets its own instance
            // and writes to its own array property.
            if (splitXMLs.ItakuhiGridPages != null)
            {
                MimenixDobokuItakuTreeDocumentReader reader = new MimenixDobokuItakuTreeDocumentReader();
                ItakuhiGridPages = reader.GetTreeDocuments(splitXMLs.ItakuhiGridPages, conf);
            }

            if (splitXMLs.ChokusetuGridPages != null)
            {
                MimenixDobokuItakuTreeDocumentReader reader = new MimenixDobokuItakuTreeDocumentReader();
                ChokusetuGridPages = reader.GetTreeDocuments(splitXMLs.ChokusetuGridPages, conf);
            }
            if (splitXMLs.ShokeihiGridPages != null)
            {
                MimenixDobokuItakuTreeDocumentReader reader = new MimenixDobokuItakuTreeDocumentReader();
                ShokeihiGridPages = reader.GetTreeDocuments(splitXMLs.ShokeihiGridPages, conf);
            }

            if (splitXMLs.PriceTablePages != null)
            {
                MimenixDobokuItakuPriceTableDocumentReader reader = new MimenixDobokuItakuPriceTableDocumentReader();
                // Unlike the other readers, the price table reader also receives the style element
                // given to the constructor.
                PriceTableDocumentElements = reader.GetPriceTableDocuments(splitXMLs.PriceTablePages, xElementStyle, conf);
            }

            if (splitXMLs.IndividualUnitPriceGridPages != null)
            {
                MimenixDobokuItakuIindividualUnitPriceReader reader = new MimenixDobokuItakuIindividualUnitPriceReader();
                // This is the last reader call; the expenses statement list produced by the
                // splitter is only recorded in XMLAssortmentPageData and is not read into a
                // document here.
                IndividualUnitPriceGridDocuments = reader.GetIndividualUnitPriceGridDocuments(splitXMLs.IndividualUnitPriceGridPages, conf);
            }
        }

        /// <summary>
        /// Xmlから渡ってきているコレクションをConetxt用のクラスに変更する
        /// null入りやArray0でも渡せる
        /// </summary>
        /// <param name="splitXMLs">Entityを写像するテープル</param>
        /// <returns></returns>
        private MimenixDobokuItakuAHPDFXMLPagesEntity Assortment(MimenixDobokuItakuXMLDesignDocumentsFormEntity splitXMLs)
        {
            // Converts each page list into an int array in a fixed ten-kind order and passes them
            // by position, so this order must match the parameter order of the
            // MimenixDobokuItakuAHPDFXMLPagesEntity constructor.
            int[] do1DList = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.OverViewPages);
            int[] do2List = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.DesignMoneyPages);
            int[] do3List = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.ExpenseInformationPages);
            int[] do4List = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.ItakuhiGridPages);
            int[] do5List = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.ChokusetuGridPages);
            int[] do6List = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.ShokeihiGridPages);
            int[] do7List = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.PriceTablePages);
            int[] do8List = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.IndividualUnitPriceGridPages);
            int[] do9List = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.ExpensesStatementPages);
            int[] do10List = XMLParserLibrary.Core.AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.AdministrativeExpensesClassificationPages);
            return new MimenixDobokuItakuAHPDFXMLPagesEntity(do1DList,do2List,do3List,do4List,do5List,do6List,do7List,do8List,do9List,do10List);
        }

        /// <summary>
        /// Sums the Length of the page-number arrays held in XMLAssortmentPageData; each array is
        /// dereferenced directly, so a null array in that entity would make this getter throw.
        /// </summary>
        public int SuccessReadPage 
        {
            get
            {
                // Null whenever the constructor returned early, which is the case that yields 0.
                if (XMLAssortmentPageData != null)
                {
                    return XMLAssortmentPageData.OverViewPages.Length + XMLAssortmentPageData.DesignMoneyPages.Length + XMLAssortmentPageData.ExpenseInformationPages.Length + XMLAssortmentPageData.ItakuhiGridPages.Length + XMLAssortmentPageData.ChokusetuGridPages.Length + XMLAssortmentPageData.ShokeihiGridPages.Length + XMLAssortmentPageData.PriceTablePages.Length + XMLAssortmentPageData.IndividualUnitPriceGridPages.Length + XMLAssortmentPageData.ExpensesStatementPages.Length + XMLAssortmentPageData.AdministrativeExpensesClassificationPages.Length;
                }
                return 0;
            }
        }
        /// <summary>
        /// Page numbers grouped by kind, assigned only after a successful split and before any page
        /// reader runs.
        /// </summary>
        public MimenixDobokuItakuAHPDFXMLPagesEntity XMLAssortmentPageData { get; private set; }
        public MimenixDobokuItakuOverViewDocumentEntity OverViewDocument { get; private set; }
        public MimenixDobokuItakuDesignMoneyDocumentEntity DesignMoneyDocument { get; private set; }
        public MimenixDobokuITakuExpenseInformationDocumentEntity ExpenseInformationDocument { get; private set; }
        /// <summary>
        /// One tree-document array per breakdown kind, each filled by a separate
        /// MimenixDobokuItakuTreeDocumentReader call.
        /// </summary>
        public MimenixDobokuTreeDocumentEntity[] ItakuhiGridPages { get; private set; }
        public MimenixDobokuTreeDocumentEntity[] ChokusetuGridPages { get; private set; }
        public MimenixDobokuTreeDocumentEntity[] ShokeihiGridPages { get; private set; }
        public MimenixDobokuPriceTableDocumentEntity[] PriceTableDocumentElements { get; private set; }
        public MimenixDobokuIndividualUnitPriceGridDocumentEntity[] IndividualUnitPriceGridDocuments { get; private set; }

        public MimenixDobokuAdministrativeExpensesClassificationEntity[] AdministrativeExpensesClassifications { get; private set; }
    }
}
