/*
 * Splits an XML cost-estimate document into three page groups and hands each group to its own
 * reader, storing the parsed results. The splitter and every sub-reader share one readerConf
 * instance. Each result property is assigned only in the constructor. When the input is null or
 * the split fails, every property stays null and SuccessReadPage stays 0. Groups with no pages
 * also leave their properties null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader
{
    class AHPDFXMLRentarixDobokuReader : IReader
    {
        #region プロパティ
        /// <summary>
        /// A single settings instance is passed to the splitter and to all three sub-readers, so
        /// they all run with the same configuration.
        /// </summary>
        private RentarixDobokuReaderConf readerConf = new RentarixDobokuReaderConf();

        /// <summary>
        /// 読み取りに成功したページ数
        /// </summary>
        public int SuccessReadPage { get; }
        /// <summary>
        /// Set together with DesignMoneyDocument from one title reader, and null when no title
        /// pages were found.
        /// </summary>
        internal RentarixDobokuTitleDocumentEntity TitleDocument { get; }
        internal RentarixDobokuDesignMoneyDocumentEntity DesignMoneyDocument { get; }
        /// <summary>
        /// Null rather than empty when the tree page group is null or has no pages.
        /// </summary>
        internal IEnumerable<RentarixDobokuTreeDocumentEntity> TreeDocuments { get; }

        /// <summary>
        /// These four come from one reader over the mixed page group, so either all of them are set
        /// or none are.
        /// </summary>
        internal IEnumerable<RentarixDobokuPriceTableEntity> PriceTables { get; }
        internal IEnumerable<RentarixDobokuIndividualUnitPriceGridEntity> IndividualUnitPrices { get; }
        internal IEnumerable<IxrolinExpenseKindAggregateGridEntity> ExpenseKindAggregates { get; }
        internal IEnumerable<RentarixDobokuDataList> DataLists { get; }
        #endregion


        /// <summary>
        /// 川崎市主要事業単位書抽出クラスのインスタンスを作成します和
        /// </summary>
        /// <param name="xElement">計画書XELement</param>
        internal AHPDFXMLRentarixDobokuReader(XElement xElement)
        {
             // Returning here skips the split entirely, so callers must treat null properties as
             // meaning no data.
             if( xElement == null) return;

            //XML設計書へ変換
            RentarixDobokuXMLDesignDocumentsFormEntity xMLDesignDocumentsForm = new RentarixDobokuXMLDesignDocumentsFormSpliter(xElement, readerConf).RentarixDobokuXMLDesignDocuments;
             

            // Past this check, the page count is the sum of the lengths returned for the three
            // groups; for example, 2, 3 and 10 give 15. The count is taken before any group is
            // parsed.
            if (xMLDesignDocumentsForm == null || !xMLDesignDocumentsForm.IsSuccess) return;

            //統計値
            SuccessReadPage = AHPDFXMLReaderCore.IEnumerableXElementPages(xMLDesignDocumentsForm.TitlePages).Length +
                              AHPDFXMLReaderCore.IEnumerableXElementPages(xMLDesignDocumentsForm.TreePages).Length +
                              AHPDFXMLReaderCore.IEnumerableXElementPages(xMLDesignDocumentsForm.PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPages).Length;

            //表紙＋設計金額書
            if (xMLDesignDocumentsForm.TitlePages != null && xMLDesignDocumentsForm.TitlePages.Any())
            {
                // One reader over the title pages produces both the cover and the design-amount
                // document.
                var titleReader = new RentarixDobokuTitleReader(xMLDesignDocumentsForm.TitlePages, readerConf);

                TitleDocument = titleReader.TitleDocument;
                DesignMoneyDocument = titleReader.DesignMoneyDocument;
            }
             
            //系統・工区明細表
            if (xMLDesignDocumentsForm.TreePages != null && xMLDesignDocumentsForm.TreePages.Any())
            {
                TreeDocuments = new RentarixDobokuTreeReader(xMLDesignDocumentsForm.TreePages, readerConf).TreeDocuments;
            }

            //請負工事費内訳書+数量書＋工区明細集計書＋資材データリスト
            if (xMLDesignDocumentsForm.PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPages != null && xMLDesignDocumentsForm.PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPages.Any())
            {
                // The reader is built once, and its four outputs are copied out below.
                var priceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListReader = new RentarixDobokuPriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListReader(xMLDesignDocumentsForm.PriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListPages, readerConf);

                PriceTables = priceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListReader.PriceTables;
                IndividualUnitPrices = priceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListReader.IndividualUnitPrices;
                ExpenseKindAggregates = priceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListReader.ExpenseKindAggregates;
                DataLists = priceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListReader.DataLists;
            }
        }
    }
}
