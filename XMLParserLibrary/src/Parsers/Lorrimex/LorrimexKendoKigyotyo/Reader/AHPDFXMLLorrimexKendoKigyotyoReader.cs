 /*
  * Splits one cost-estimate XML document into page groups and hands each group to a dedicated
  * sub-reader, exposing their results as properties. Every step runs once, inside the constructor.
  * The single configuration object is passed to the splitter and to every sub-reader. A page-count
  * summary is computed before any sub-reader runs. The tenzai flag is derived from the title pages
  * and the site-expense page, and it must be settled before the tree reader is built.
  */
 using Privizo.Common.Format;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader
{
    /// <summary>
    /// 当初の基本設計図書様式をとっているPDFから作成されたＸＭＬを解析クラス。
    /// 2018年一般競争入札用基本設計図書から読み取り可能になったＸＭＬ形式
    /// </summary>
    internal class AHPDFXMLLorrimexKendoKigyotyoReader : IReader
    {
        /// <summary>
        /// One configuration instance is shared by the splitter and all sub-readers, so they all
        /// match against the same keywords and coordinates.
        /// </summary>
        LorrimexKendoKigyotyoReaderConf readerConf { get; } = new LorrimexKendoKigyotyoReaderConf();

        internal AHPDFXMLLorrimexKendoKigyotyoReader(XElement xElement)
        {
            // With a null element, every property stays null and SuccessReadPage stays 0.
            if (xElement == null) return;

            LorrimexKendoKigyotyoXMLDesignDocumentsFormEntity items = new LorrimexKendoKigyotyoXMLDesignDocumentsFormSpliter(xElement, readerConf).LorrimexKendoKigyotyoXMLDesignDocuments;
            // A failed split also leaves everything unset. Otherwise SuccessReadPage sums the
            // counts of each list group through AHPDFXMLReaderCore.IEnumerableXElementPages and
            // adds one each for a present design-money page and a present site-expense page. For
            // example, 2 title pages, 1 design-money page and 3 tree pages give 6.
            if (items == null || !items.IsSuccess) return;

            //正常に解析できているのかどうかを割り出す処理
            //振り分けたページの総数をカウント
            SuccessReadPage =
                                                    AHPDFXMLReaderCore.IEnumerableXElementPages(items.BidPages).Length +
                                                    AHPDFXMLReaderCore.IEnumerableXElementPages(items.TitlePages).Length +
                                                    (items.DesignMoneyPage != null ? 1 : 0) +
                                                    (items.ExpenseInformationByConstructionSitePage != null ? 1 : 0) +
                                                    AHPDFXMLReaderCore.IEnumerableXElementPages(items.TreePages.Select(x => x.Item1)).Length +
                                                    AHPDFXMLReaderCore.IEnumerableXElementPages(items.PriceTablePages.Select(x => x.Item1)).Length +
                                                    AHPDFXMLReaderCore.IEnumerableXElementPages(items.IndividualUnitPricePages).Length +
                                                    AHPDFXMLReaderCore.IEnumerableXElementPages(items.ConditionsRecordPages).Length;

            // The flag starts false and can only be switched on below. Its final value is what the
            // tree reader receives.
            bool isTenzai = false;
            if (items.ConditionsRecordPages != null && items.ConditionsRecordPages.Any())
            {
                //条件記録項目を取得
                var conditionsRecord = new LorrimexKendoKigyotyoConditionsRecordReader(items.ConditionsRecordPages, readerConf);
                // Both condition results come from the same reader, and either may stay null if no
                // page of its kind was found.
                ConditionsRecord = conditionsRecord.ConditionsRecord;
                ConditionsRecordByConstructionSite = conditionsRecord.ConditionsRecordByConstructionSite;
            }

            //構成表項目を取得
            if (items.TitlePages != null && items.TitlePages.Any())
            {
                // The title reader runs before the tree reader because the tenzai flag is taken
                // from its output.
                TitleDocuments = new LorrimexKendoKigyotyoTitleReader(items.TitlePages, readerConf).TitleDocuments;
                // If any title document is marked tenzai, the whole document is treated as tenzai.
                isTenzai = TitleDocuments.Any(x => x.IsTenzai); //店内雑項目であるかどうかのフラグ
            }

            //工事箇所所管別経費内訳書項目を取得
            if (items.ExpenseInformationByConstructionSitePage != null)
            {
                // Having a site-expense page forces the flag to true, whatever the title pages
                // said.
                ExpenseInformationByConstructionSites = new LorrimexKendoKigyotyoExpenseInformationByConstructionSitesReader(items.ExpenseInformationByConstructionSitePage, readerConf).ExpenseInformationByConstructionSites;
                // This assignment must come before the tree reader is built, or the tree pages
                // would be read with the title-derived value only.
                isTenzai = true;
            }

            //設計料項目を取得
            if (items.DesignMoneyPage != null)
            {
                DesignMoneyDocument = new LorrimexKendoKigyotyoDesignMoneyDocumentReader(items.DesignMoneyPage, readerConf).DesignMoneyDocument;
            }

            //内訳書項目を取得
            if (items.TreePages != null && items.TreePages.Any())
            {
                // The tree reader is the only consumer of the flag, so moving this block above the
                // title or site-expense steps would change its input.
                TreeDocuments = new LorrimexKendoKigyotyoTreeDocumentReader(isTenzai, items.TreePages, readerConf).TreeDocuments;
            }

            //工事工区別個別内訳書項目を取得
            if (items.PriceTablePages != null && items.PriceTablePages.Any())
            {
                // One price-table reader yields two results: the price tables and the
                // construction-package tables.
                var priceTables = new LorrimexKendoKigyotyoPriceTableDocumentReader(items.PriceTablePages, readerConf);
                PriceTables = priceTables.PriceTables;
                PriceTableConstructionPackages = priceTables.PriceTableConstructionPackages;
            }

            //個別単価項目を取得
            if (items.IndividualUnitPricePages != null && items.IndividualUnitPricePages.Any())
            {
                // Unit-price pages are read independently of every other group.
                IndividualUnitPrices = new LorrimexKendoKigyotyoIndividualUnitPriceGridReader(items.IndividualUnitPricePages, readerConf).IndividualUnitPrices;
            }
        }

        /// <summary>
        /// 正常に読み込めたページ数を取得します
        /// </summary>
        public int SuccessReadPage { get; }
        /// <summary>
        /// 表題項目を取得
        /// </summary>
        internal IEnumerable<LorrimexKendoKigyotyoTitleDocumentEntity> TitleDocuments { get; private set; }
        /// <summary>
        /// 工事箇所所管別経費内訳書項目を取得
        /// </summary>
        internal LorrimexKendoKigyotyoExpenseInformationByConstructionSiteDocumentEntity ExpenseInformationByConstructionSites { get; private set; }
        /// <summary>
        /// 設計料項目を取得
        /// </summary>
        internal LorrimexKendoKigyotyoDesignMoneyDocumentEntity DesignMoneyDocument { get; private set; }
        /// <summary>
        /// 内訳項目を取得
        /// </summary>
        internal IEnumerable<LorrimexKendoKigyotyoTreeDocumentEntity> TreeDocuments { get; private set; }
        /// <summary>
        /// 工事工区別個別内訳書項目を取得（見積価格表）
        /// </summary>
        internal IEnumerable<LorrimexKendoKigyotyoPriceTableEntity> PriceTables { get; private set; }
        /// <summary>
        /// 工事工区別個別内訳書項目を取得（見積金額表）
        /// </summary>
        internal IEnumerable<LorrimexKendoKigyotyoPriceTableConstructionPackageEntity> PriceTableConstructionPackages { get; private set; }
        /// <summary>
        /// 個別単価項目を取得
        /// </summary>
        internal IEnumerable<LorrimexKendoKigyotyoIndividualUnitPriceGridEntity> IndividualUnitPrices { get; private set; }
        /// <summary>
        /// 条件記録項目を取得
        /// </summary>
        internal LorrimexKendoKigyotyoConditionsRecordEntity ConditionsRecord { get; private set; }
        /// <summary>
        /// 条件記録項目を取得
        /// （工事箇所別）
        /// </summary>
        internal LorrimexKendoKigyotyoConditionsRecordByConstructionSiteEntity ConditionsRecordByConstructionSite { get; private set; }
    }
}
