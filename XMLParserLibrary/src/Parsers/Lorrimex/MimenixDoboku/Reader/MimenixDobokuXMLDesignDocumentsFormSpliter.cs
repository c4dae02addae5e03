/*
 * Walks every page element of the exported XML once, in document order, and files each page into
 * one of ten lists kept on the instance. Those lists are then handed together to a single form
 * entity. A page must first match the configured aspect ratio, and pages that don't are skipped
 * without being counted as unrecognised. Among the remaining pages, tests run in a fixed order and
 * the first match wins: most look for a configured sign text inside a vertical coordinate band,
 * others look at table headings or titles. If the first ten pages all pass the ratio check but
 * match nothing, every list is cleared and the loop stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader
{
    /// <summary>
    /// 横浜市 土木一式工事：XML設計書フォーム分割者
    /// </summary>
    class MimenixDobokuXMLDesignDocumentsFormSpliter
    {
        /// <summary>
        /// 入札・契約関係書類ページ
        /// </summary>
        List<XElement> bidPages;

        /// <summary>
        /// 要領書ページ
        /// </summary>
        List<XElement> overViewPages;

        /// <summary>
        /// 設計金額表ページ
        /// </summary>
        List<XElement> designMoneyPages;

        /// <summary>
        /// 工事毎の経費⾦額情報
        /// </summary>
        List<XElement> expenseInformationByConstructionSite;

        /// <summary>
        /// ツリーグリッド形式ページ
        /// </summary>
        List<XElement> treeGridPages;

        /// <summary>
        /// 一式工事代価表ページ
        /// </summary>
        List<XElement> priceTablePages;

        /// <summary>
        /// 諸雑費個別単価グリッドページ
        /// </summary>
        List<XElement> individualUnitPriceGridPages;

        /// <summary>
        /// 機械器具重さ計算グリッドページ
        /// </summary>
        List<XElement> machineBrazingMaterialSummaryGridPages;

        /// <summary>
        /// 経費内訳書ページ
        /// </summary>
        List<XElement> expensesStatementPages;

        /// <summary>
        /// 管理費等按分計算式（機械経費）ページ
        /// </summary>
        List<XElement> administrativeExpensesClassificationPages;

        /// <summary>
        /// フォーム分割
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="xElementStyle"></param>
        /// <returns></returns>
        public MimenixDobokuXMLDesignDocumentsFormEntity FormSplit(
            XElement xElement,
            XElement xElementStyle,
            MimenixDobokuReaderConf conf
        )
        {
            // Descendants is lazy, so this query runs again each time it is enumerated, including
            // the previous-page lookup inside IsPriceTablePages.
            IEnumerable<XElement> pages = xElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("page"));

            // 一式工事代価表ページ判定（見出し列が無い場合は、前ページの代価表と列幅が一致するかで判定）
            bool IsPriceTablePages(XElement page, MimenixDobokuReaderConf pageConf)
            {
                // First route: the page has table columns matching the configured sign runs, with
                // both sides passed through ReplacePrivizoFormatStringEx so they are compared in the
                // same form. Such a page counts as a price table without looking at any other
                // page.
                if (page.IsExistTableColumns(pageConf.PriceTablePagesSignRuns.Select(x => x.ReplacePrivizoFormatStringEx()).ToArray()))
                {
                    return true;
                }

                // Second route, for pages without the heading columns: a page with no table
                // element at all can't continue a price table.
                IEnumerable<XElement> tables = page.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));
                if (!tables.Any())
                {
                    return false;
                }

                XElement table = tables.First();
                // Takes the row that starts at the first table's top-left cell. Its cell count
                // must equal the number of sign runs, so a page continuing a table headed by five
                // sign runs needs exactly five cells in that row.
                XElement[] rowCells = AHPDFXMLReaderGridCore.GetTableRowCells(AHPDFXMLReaderGridCore.GetTableLeftTopCell(table), table, null).ToArray();
                if (rowCells.Count() != pageConf.PriceTablePagesSignRuns.Count())
                {
                    return false;
                }

                // Pages numbered below 2 have no page before them to continue from, so they are
                // rejected here.
                int pageNumber = AHPDFXMLReaderCore.GetXElementPage(page);
                if (pageNumber < 2)
                {
                    return false;
                }

                // A page only qualifies when the page numbered one less was already filed as a
                // price table, which depends on pages being classified in order. A chain of pages
                // 5, 6 and 7 works because 6 is added before 7 is tested. One unmatched page in
                // between ends the chain.
                if (this.priceTablePages == null || !this.priceTablePages.Any(x => AHPDFXMLReaderCore.GetXElementPage(x) == pageNumber - 1))
                {
                    return false;
                }

                // Uses the last table on the previous page, the one nearest the page break, and
                // pairs it with the first table on this page.
                XElement previousTable = pages
                    .First(x => AHPDFXMLReaderCore.GetXElementPage(x) == pageNumber - 1)
                    .DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"))
                    .Last();
                XElement[] previousRowCells = AHPDFXMLReaderGridCore.GetTableRowCells(AHPDFXMLReaderGridCore.GetTableLeftTopCell(previousTable), previousTable, null).ToArray();
                if (previousRowCells.Length < rowCells.Length)
                {
                    return false;
                }

                for (int i = 0; i < rowCells.Count(); i++)
                {
                    XElement cell = rowCells[i];
                    XElement previousCell = previousRowCells[i];

                    // Each value is the l attribute minus the r attribute, parsed as double; a
                    // cell with either attribute missing makes double.Parse throw. For example,
                    // l=120 and r=40 give 80, and the cell in the same position on the previous
                    // page must give 80 as well.
                    double width = double.Parse(cell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l"))?.Value) - double.Parse(cell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r"))?.Value);
                    double previousWidth = double.Parse(previousCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l"))?.Value) - double.Parse(previousCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r"))?.Value);

                    // Values are compared exactly, column by column, so one differing column is
                    // enough to reject the page.
                    if (width != previousWidth)
                    {
                        return false;
                    }
                }

                // Every column matched, so the page is treated as continuing the previous page's
                // price table.
                return true;
            }

            // Counts only pages that passed the aspect-ratio check and then matched no category.
            // Ratio-skipped pages and condition-list pages are not counted.
            int NotDiscriminatedCount = 0;
            // Counts every page visited, including ratio-skipped ones. The two counters stay equal
            // only while every page so far was unmatched.
            int pageCount = 0;

            foreach (XElement page in pages)
            {
                pageCount++;

                // Pages whose proportions don't fit the configured height and width get no
                // category and add nothing to the unmatched count.
                if (PageStyleDiscriminateUtility.IsMatchAspectRatio(page, conf.ExpectedHeight, conf.ExpectedWidth))
                {
                    // TreePageSignLine_t 処理
                    if(page.GetAbsoluteCoordinatesRun_targetXML(t: conf.TreePageSignLine_t, b: conf.TreePageSignLine_b).ReplacePrivizoFormatStringEx().Contains(conf.TreePageSignRun.ReplacePrivizoFormatStringEx()))
                    {
                        // Each list is created when its first page arrives. A category that
                        // receives no pages stays null and reaches the entity as null, not as an
                        // empty list.
                        if (this.treeGridPages == null)
                        {
                            this.treeGridPages = new List<XElement>();
                        }
                        this.treeGridPages.Add(page);
                    }
                    // PriceTablePages 処理
                    else if (IsPriceTablePages(page, conf))
                    {
                        // Runs after the tree-grid test, so a tree-grid page is never checked as a
                        // price table. Because only pages added here count as predecessors, a
                        // tree-grid page also ends a price-table chain.
                        if (this.priceTablePages == null)
                        {
                            this.priceTablePages = new List<XElement>();
                        }
                        this.priceTablePages.Add(page);
                    }
                    // IndividualUnitPriceGridPageSignLine_t 処理
                    else if (page
                                .GetAbsoluteCoordinatesRun_targetXML(t: conf.IndividualUnitPriceGridPageSignLine_t, b: conf.IndividualUnitPriceGridPageSignLine_b)
                                .ReplacePrivizoFormatStringEx()
                                .Contains(conf.IndividualUnitPriceGridPageSignRun.ReplacePrivizoFormatStringEx()))
                    {
                        // Reached only when the page is neither tree grid nor price table; each
                        // later branch likewise sees only pages that every earlier test rejected.
                        if (this.individualUnitPriceGridPages == null)
                        {
                            this.individualUnitPriceGridPages = new List<XElement>();
                        }
                        this.individualUnitPriceGridPages.Add(page);
                    }
                    // ConditionListPageSignLine_t処理
                    else if (page
                                .GetAbsoluteCoordinatesRun_targetXML(t: conf.ConditionListPageSignLine_t, b: conf.ConditionListPageSignLine_b)
                                .ReplacePrivizoFormatStringEx()
                                .Contains(conf.ConditionListPageSignRun.ReplacePrivizoFormatStringEx()))
                    {
                        // 対象外とする
                        continue;
                    }
                    // OverViewPagesSignLine_t 処理
                    else if (page
                                .GetAbsoluteCoordinatesRun_targetXML(t: conf.OverViewPagesSignLine_t, b: conf.OverViewPagesSignLine_b)
                                .ReplacePrivizoFormatStringEx()
                                .Contains(conf.OverViewPagesSignRun.ReplacePrivizoFormatStringEx()))
                    {
                        if (this.overViewPages == null)
                        {
                            this.overViewPages = new List<XElement>();
                        }
                        this.overViewPages.Add(page);
                    }
                    // DesignMoneyPagesSignLine_t 処理
                    else if (page
                                .GetAbsoluteCoordinatesRun_targetXML(t: conf.DesignMoneyPagesSignLine_t, b: conf.DesignMoneyPagesSignLine_b)
                                .ReplacePrivizoFormatStringEx()
                                .Contains(conf.DesignMoneyPagesSignRun.ReplacePrivizoFormatStringEx()))
                    {
                        if (this.designMoneyPages == null)
                        {
                            this.designMoneyPages = new List<XElement>();
                        }
                        this.designMoneyPages.Add(page);
                    }
                    // ExpenseInformationByConstructionSitePagesSignRuns 処理
                    else if (page.IsExistTableColumns(conf.ExpenseInformationByConstructionSitePagesSignRuns.Select(x => x.ReplacePrivizoFormatStringEx()).ToArray()))
                    {
                        // Unlike the sign-line tests, expense-by-site pages are recognised by
                        // table column headings taken from the configured run list.
                        if (this.expenseInformationByConstructionSite == null)
                        {
                            this.expenseInformationByConstructionSite = new List<XElement>();
                        }
                        this.expenseInformationByConstructionSite.Add(page);
                    }
                    // ExpensesStatementPagesSignRun 処理
                    else if (page.IsExistTableTitle(conf.ExpensesStatementPagesSignRun.ReplacePrivizoFormatStringEx()))
                    {
                        // Expense statements and the allocation pages below are both recognised by
                        // table title. The statement title is tested first, so a page carrying
                        // both titles is filed as a statement.
                        if (this.expensesStatementPages == null)
                        {
                            this.expensesStatementPages = new List<XElement>();
                        }
                        this.expensesStatementPages.Add(page);
                    }
                    // AdministrativeExpensesClassificationPagesSignRun 処理
                    else if (page.IsExistTableTitle(conf.AdministrativeExpensesClassificationPagesSignRun.ReplacePrivizoFormatStringEx()))
                    {
                        if (this.administrativeExpensesClassificationPages == null)
                        {
                            this.administrativeExpensesClassificationPages = new List<XElement>();
                        }
                        this.administrativeExpensesClassificationPages.Add(page);
                    }
                    // MachineBrazingMaterialSummaryGridPagesSignLine_b 処理
                    else if (page
                                .GetAbsoluteCoordinatesRun_targetXML(b: conf.MachineBrazingMaterialSummaryGridPagesSignLine_b)
                                .ReplacePrivizoFormatStringEx()
                                .Contains(conf.MachineBrazingMaterialSummaryGridPagesSignRun.ReplacePrivizoFormatStringEx()))
                    {
                        // This sign-line test passes only a bottom bound, where the other
                        // sign-line tests pass both t and b.
                        if (this.machineBrazingMaterialSummaryGridPages == null)
                        {
                            this.machineBrazingMaterialSummaryGridPages = new List<XElement>();
                        }
                        this.machineBrazingMaterialSummaryGridPages.Add(page);
                    }
                    // BidPagesSignSignLine_t 処理
                    else if (page
                                .GetAbsoluteCoordinatesRun_targetXML(t: conf.BidPagesSignSignLine_t, b: conf.BidPagesSignSignLine_b)
                                .ReplacePrivizoFormatStringEx()
                                .Contains(conf.BidPagesSignRun.ReplacePrivizoFormatStringEx()))
                    {
                        // Bid pages are tested last, so they only receive pages that every other
                        // test rejected.
                        if (this.bidPages == null)
                        {
                            this.bidPages = new List<XElement>();
                        }
                        this.bidPages.Add(page);
                    }
                    else
                    {
                        NotDiscriminatedCount++;

                        // 10ページで全ての判別条件が網羅されていない場合、プログラムととしては異常処理終了とする（こんな事は起こらない筈）
                        if (pageCount == 10 && NotDiscriminatedCount == 10)
                        {
                            // Aborts only on exactly the tenth page and only when all ten were
                            // unmatched. If page 3 failed the ratio check, the count reaches at
                            // most 9 at page 10, and after page 10 no abort can happen. Clearing
                            // every list and breaking makes the entity get null for all
                            // categories.
                            this.bidPages = null;
                            this.overViewPages = null;
                            this.designMoneyPages = null;
                            this.expenseInformationByConstructionSite = null;
                            this.treeGridPages = null;
                            this.priceTablePages = null;
                            this.individualUnitPriceGridPages = null;
                            this.machineBrazingMaterialSummaryGridPages = null;
                            this.expensesStatementPages = null;
                            this.administrativeExpensesClassificationPages = null;
                            break;
                        }
                    }
                }
            }

            // Passes the list references themselves, so the entity and this instance share the
            // same lists.
            return new MimenixDobokuXMLDesignDocumentsFormEntity(
                bidPages: this.bidPages,
                overViewPages: this.overViewPages,
                designMoneyPages: this.designMoneyPages,
                expenseInformationByConstructionSite: this.expenseInformationByConstructionSite,
                treeGridPages: this.treeGridPages,
                priceTablePages: this.priceTablePages,
                individualUnitPriceGridPages: this.individualUnitPriceGridPages,
                machineBrazingMaterialSummaryGridPages: this.machineBrazingMaterialSummaryGridPages,
                expensesStatementPages: this.expensesStatementPages,
                administrativeExpensesClassificationPages: this.administrativeExpensesClassificationPages
            );
        }
    }
}
