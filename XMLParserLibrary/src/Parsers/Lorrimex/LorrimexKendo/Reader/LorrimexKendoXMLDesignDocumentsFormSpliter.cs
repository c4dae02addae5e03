/*
 * Sorts the pages of one PDF-derived XML document into lists by kind, using configured header
 * texts and table shapes. Pages whose aspect ratio does not match the configured size are skipped.
 * Each remaining page goes to the first check that accepts it, in a fixed order, and the matching
 * list is created on first use. The lists are instance fields, so the unit-price check can look
 * back at pages already accepted, and they persist across calls on the same instance. The lists
 * are wrapped in a form entity, and kinds with no pages stay null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;
using XMLParserLibrary.Core;
using Privizo.Common.Format;
using System;
using XMLParserLibrary.Parsers.Common;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
    class LorrimexKendoXMLDesignDocumentsFormSpliter
    {
        /// <summary>
        /// Each list stays null until its first page is added, and null is what the form entity
        /// receives for a kind with no pages.
        /// </summary>
        List<XElement> bidPages
            , titlePages
            , treeGridPages
            , priceTablePages
            , individualUnitPriceGridPages
            , totalAmountSummaryTablePages
            , totalAmountConstructionPackageMaterialPages;

        public LorrimexKendoXMLDesignDocumentsFormEntity FormSplit(XElement xElement
            , XElement xElementStyle, LorrimexKendoReaderConf conf)
        {
            // Pages are visited in document order, which the unit-price continuation check depends
            // on because it looks for the previous page in priceTablePages.
            var pageXElements = xElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("page"));
            int foreachCount = 0;
            // foreachCount counts every page; noCheckCnt counts only pages of the expected size
            // that no check accepted.
            int noCheckCnt=0;
            foreach (var pageXElement in pageXElements)
            {
                foreachCount++;
                // Pages of other sizes are skipped without being counted as unclassified.
                if (PageStyleDiscriminateUtility.IsMatchAspectRatio(pageXElement, conf.ExpectedHeight, conf.ExpectedWidth))
                {
                    var isBidPage = this.IsBidPage(pageXElement, conf);
                    if (isBidPage)
                    {
                        if (bidPages == null) bidPages = new List<XElement>();
                        bidPages.Add(pageXElement);
                        continue;
                    }

                    var isTitlePage = this.IsTitlePage(pageXElement, conf);
                    if (isTitlePage)
                    {
                        if (titlePages == null) titlePages = new List<XElement>();
                        titlePages.Add(pageXElement);
                        continue;
                    }

                    var isTreePage = this.IsTreePage(pageXElement, conf);
                    if (isTreePage)
                    {
                        if (treeGridPages == null) treeGridPages = new List<XElement>();
                        treeGridPages.Add(pageXElement);
                        continue;
                    }

                    // The summary check runs before the unit-price check, so a page matching both
                    // is filed as a summary page.
                    var isTotalAmountSummaryTablePage = this.IsTotalAmountSummaryTablePage(pageXElement, conf);
                    if (isTotalAmountSummaryTablePage)
                    {
                        if (totalAmountSummaryTablePages == null) totalAmountSummaryTablePages = new List<XElement>();
                        totalAmountSummaryTablePages.Add(pageXElement);
                        continue;
                    }

                    var isUnitPriceTablePage = this.IsUnitPriceTablePage(pageXElement, pageXElements, conf);
                    if (isUnitPriceTablePage)
                    {
                        if (priceTablePages == null) priceTablePages = new List<XElement>();
                        priceTablePages.Add(pageXElement);
                        continue;
                    }

                    var isIndividualUnitPriceGridPage = this.IsIndividualUnitPriceGridPage(pageXElement, conf);
                    if (isIndividualUnitPriceGridPage)
                    {
                        if (individualUnitPriceGridPages == null) individualUnitPriceGridPages = new List<XElement>();
                        individualUnitPriceGridPages.Add(pageXElement);
                        continue;
                    }

                    var isTotalAmountConstructionPackageMaterialPage = this.IsTotalAmountConstructionPackageMaterialPage(pageXElement, conf);
                    if (isTotalAmountConstructionPackageMaterialPage)
                    {
                        if (totalAmountConstructionPackageMaterialPages == null) totalAmountConstructionPackageMaterialPages = new List<XElement>();
                        totalAmountConstructionPackageMaterialPages.Add(pageXElement);
                        continue;
                    }

                    noCheckCnt++;
                    // Gives up when the first ten pages all had the expected size and none was
                    // recognized. The test runs only when the tenth page itself is such a page. It
                    // clears the lists, except the package material list, before leaving the loop.
                    if (foreachCount == 10 && noCheckCnt == 10)
                    {
                        bidPages = null;
                        titlePages = null;
                        treeGridPages = null;
                        priceTablePages = null;
                        individualUnitPriceGridPages = null;
                        totalAmountSummaryTablePages = null;
                        break;
                    }
                    
                }
            }

            return new LorrimexKendoXMLDesignDocumentsFormEntity(
                bidPages
                , titlePages
                , treeGridPages
                , priceTablePages
                , individualUnitPriceGridPages
                , totalAmountSummaryTablePages
                , totalAmountConstructionPackageMaterialPages
                );
        }

        /// <summary>
        /// Always false, so no page is ever filed as a bid page.
        /// </summary>
        private bool IsBidPage(XElement page, LorrimexKendoReaderConf conf) => false;

        //XXX 「最新の設計業務委託変更単価金額内訳書(委任契約用 工種)」があるかどうか
        private bool IsTitlePage(XElement page, LorrimexKendoReaderConf conf)
        {
            // A page counts as a title page when the normalized text of the first cell of any of
            // its tables contains one of the configured title signs.
            var tables = page.DescendantsAndSelf("table".AHPDFXMLNamespace());
            if (!tables.Any()) return false;

            foreach (var table in tables)
            {
                var firstCell = table.DescendantsAndSelf("cell".AHPDFXMLNamespace()).First();
                if (conf.TitlePagesSignRun.Any(x =>
                PrivizoFormating.ReplacePrivizoFormatStringEx(firstCell.GetRowOrCellRun()).Contains(x)))
                {
                    return true;
                }
            }
            return false;
        }

        //XXX:单价内訳or按分比例内訳or設計業務委託単価金額内訳(開札後or契約後_業務委任用)のツリーがあるかどうか
        private bool IsTreePage(XElement page, LorrimexKendoReaderConf conf)
        {
            // Requires exactly one table; a page with several tables is never a tree page,
            // whatever its columns.
            var tables = page.DescendantsAndSelf("table".AHPDFXMLNamespace());
            if (!tables.Any() || tables.Count() > 1) return false;

            if (page.IsExistTableColumns(conf.TreePagesSignRuns.Select(x =>
              PrivizoFormating.ReplacePrivizoFormatStringEx(x)).ToArray()))
            {
                return true;
            }
            return false;
        }


        //XXX:単価内訳表かどうか
        private bool IsUnitPriceTablePage(XElement page, IEnumerable<XElement> pages, LorrimexKendoReaderConf conf)
        {
            // A page whose columns match either the plain or the construction-package sign set is
            // accepted at once; otherwise it can only be a continuation of the previous page's
            // table.
            if (page.IsExistTableColumns(conf.PriceTablePagesSignRuns.Select(x =>
                PrivizoFormating.ReplacePrivizoFormatStringEx(x)).ToArray()))
            {
                return true;
            }

            if (page.IsExistTableColumns(conf.PriceTableConstructionPackagePagesSignRuns.Select(x =>
               PrivizoFormating.ReplacePrivizoFormatStringEx(x)).ToArray()))
            {
                return true;
            }

            /*NOTE 実装方針
             * 2023-06-06
             * ・Xpath上の前のページのテーブルの持つ列と今見ているページのテーブルの持つ列が同じならTrue
             * 2023-06-09
             * ・上記に加えて予定価格書からきた場合は出現するページ固定にする。この度修正
             * 2023-08-18
             * 単価内訳表が複数ページに跨がっているときのため
             * 延長する
             * 
             * 2023-08-28 前のページのTableColumnのスキャンをミスってたので修正
             * */

            int pageNumber = page.GetXElementPage();

            // Continuation is allowed only when the page just before this one was already filed as
            // a unit-price page, so a run of such pages must start with a page that matches the
            // signs.
            bool priceTablePagesIsNull = priceTablePages == null || !priceTablePages.Any(x => x.GetXElementPage() == pageNumber - 1);

            if (priceTablePagesIsNull)
            {
                return false;
            }

            // Page numbers below 2 have no previous page to continue.
            if (pageNumber < 2)
            {
                return false;
            }
            var tableColumns = page.DescendantsAndSelf("table".AHPDFXMLNamespace());
            if (tableColumns.Any())
            {
                var tableColumn = tableColumns.First();

                // The column layout is read from the top row of the page's first table.
                var gridColumns = tableColumn.GetTableLeftTopCell().GetTableRowCells(tableColumn).ToArray();


                // The top row must have exactly as many cells as there are plain price-table
                // signs.
                if (gridColumns.Count() != conf.PriceTablePagesSignRuns.Count())
                {
                    return false;
                }

                // The previous page is found among all pages by page number, and the top row of
                // its last table is compared with this page's.
                var preTableColumn = pages.First(x => x.GetXElementPage() == pageNumber - 1)
                    .DescendantsAndSelf("table".AHPDFXMLNamespace()).LastOrDefault();
                if (preTableColumn == null)
                {
                    return false;
                }
                var gridPreColumns = preTableColumn.GetTableLeftTopCell().GetTableRowCells(preTableColumn).ToArray();
                if (gridPreColumns.Length < gridColumns.Length)
                {
                    return false;
                }


                for (int i = 0; i < gridColumns.Count(); i++)
                {
                    var gridColumn = gridColumns[i];
                    var gridPrecolumn = gridPreColumns[i];

                    // Each column width is taken as l minus r, which is negative when r lies right
                    // of l. Both pages use the same sign, so the comparison still holds: l=100 and
                    // r=180 give -80 on both pages when the columns match. Any exact mismatch
                    // rejects the page.
                    double tableWidth = double.Parse(gridColumn.Attribute("l".AHPDFXMLNamespace())?.Value) - double.Parse(gridColumn.Attribute("r".AHPDFXMLNamespace())?.Value);
                    double tablePreWidth = double.Parse(gridPrecolumn.Attribute("l".AHPDFXMLNamespace())?.Value) - double.Parse(gridPrecolumn.Attribute("r".AHPDFXMLNamespace())?.Value);

                    if (tableWidth != tablePreWidth)
                    {
                        return false;
                    }
                }
                return true;
            }
            else //NOTE 頑張ってなんとかギリギリ識別しています
            {
                // With no table on the page, acceptance rests on
                // LorrimexKendoReaderUtility.GetPagePriceTableTitleHeaders_p finding at least one
                // title header.
                if (!priceTablePagesIsNull
                    && LorrimexKendoReaderUtility.GetPagePriceTableTitleHeaders_p(page).Any())
                {
                    return true;
                }
            }
            return false;
        }

        //XXX:個別単価ページかどうか
        private bool IsIndividualUnitPriceGridPage(XElement page, LorrimexKendoReaderConf conf)
        {
            var tables = page.DescendantsAndSelf("table".AHPDFXMLNamespace());
            // Same single-table rule as the tree check, then the individual unit price column
            // signs.
            if (!tables.Any() || tables.Count() > 1) return false;

            if (page.IsExistTableColumns(conf.IndividualUnitPriceGridPagesSignRuns.Select(x =>
              PrivizoFormating.ReplacePrivizoFormatStringEx(x)).ToArray()))
            {
                return true;
            }
            return false;
        }

        //  「※参考値であり直接積算には使用できません」で条件を絞る
        private bool IsTotalAmountSummaryTablePage(XElement page, LorrimexKendoReaderConf conf)
        {
            var tables = page.DescendantsAndSelf("table".AHPDFXMLNamespace());
            // Needs exactly one table whose columns match the summary signs, and a column match
            // alone is not enough.
            if (!tables.Any() || tables.Count() > 1) return false;

            if (page.IsExistTableColumns(conf.TotalAmountSummaryPagesSignRuns.Select(x =>
                PrivizoFormating.ReplacePrivizoFormatStringEx(x)).ToArray()))
            {
                // Searches text in a band from the table's b coordinate to b plus 20, and accepts
                // the page when the normalized note text is found there.
                if (PrivizoFormating.ReplacePrivizoFormatStringEx(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, null, double.Parse(tables.First().Attribute("b".AHPDFXMLNamespace()).Value), null, double.Parse(tables.First().Attribute("b".AHPDFXMLNamespace()).Value) + 20)).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx("※参考値であり直接積算には使用できません")))
                {
                    return true;
                }
                    
                // Without the note, a table of 27 or more rows is still accepted.
                if (tables.First().DescendantsAndSelf("row".AHPDFXMLNamespace()).Count() >=27)//神奈川県特有判定！
                    return true;
            }


                return false;
        }


        //XXX:共通備考で条件を絞る
        private bool IsTotalAmountConstructionPackageMaterialPage(XElement page, LorrimexKendoReaderConf conf)
        {
            var tables = page.DescendantsAndSelf("table".AHPDFXMLNamespace());
            // Same single-table rule; the page is accepted when its columns match the package
            // material signs.
            if (!tables.Any() || tables.Count() > 1) return false;

            if (page.IsExistTableColumns(conf.TotalAmountConstructionPackageMaterialPagesSignRuns.Select(x =>
                PrivizoFormating.ReplacePrivizoFormatStringEx(x)).ToArray()))
            {
                return true;
            }
            return false;
        }
    }
}
