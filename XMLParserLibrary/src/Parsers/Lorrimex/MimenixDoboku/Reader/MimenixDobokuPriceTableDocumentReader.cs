/*
 * Turns the pages of a converted design PDF into price-table document entities. Title paragraphs
 * found at configured left positions are each paired with the nearest table after them on the same
 * page, where nearest means the smallest larger t. The text between the title and that table is
 * cut into header fields by configured coordinates. GetGridContents then picks one of three row
 * layouts from how the left-column cells are merged, reads each row through NameCellReader and
 * cell moves to the right, and separately gathers construction conditions and branch numbers.
 * Tables that no title claimed are read afterwards as title-less documents, so titled documents
 * always come first in the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader
{
    /// <summary>
    /// 横浜市工事請負契約書及び各種設計書等 読み取り
    /// 設計書 単価表及び細目書 XElement抽出共通処理
    /// </summary>
    class MimenixDobokuPriceTableDocumentReader
    {
        #region コードカテゴリーごとのドキュメント取得

        /// <summary>
        /// Returns null rather than an empty array when the page sequence is null or empty, so
        /// callers must check for null. Otherwise one shared list is filled in two passes.
        /// AddExistTitleDocument appends one titled document per accepted title and hands back the
        /// tables it did not claim. Each of those tables then becomes a document with no title.
        /// Titled documents therefore always precede title-less ones in the result, whatever their
        /// page order.
        /// </summary>
        internal MimenixDobokuPriceTableDocumentEntity[] GetPriceTableDocuments(IEnumerable<XElement> priceTablePageXElements, XElement styleXElement, MimenixDobokuReaderConf conf)
        {
            if (priceTablePageXElements == null || priceTablePageXElements.Count() < 1)
            {
                return null;
            }

            var priceTableDocumentEntitiesList = new List<MimenixDobokuPriceTableDocumentEntity>();

            // The sequence returned is a deferred query that filters against usedGridList. It is
            // enumerated only here, after the title pass has finished, so every table claimed by a
            // title is already excluded.
            var usedGridList = AddExistTitleDocument(priceTablePageXElements, styleXElement, conf, priceTableDocumentEntitiesList);
            foreach (var table in usedGridList)
            {
                // Each leftover table is read by the same GetGridContents as a titled one, so
                // layout detection and row numbering behave identically for both kinds.
                AddNotExistTitleDocument(conf, priceTableDocumentEntitiesList, table, styleXElement);
            }
            return priceTableDocumentEntitiesList.ToArray();
        }

        /// <summary>
        /// 項目見出しを持っている場合採取
        /// </summary>
        /// <param name="priceTablePageXElements"></param>
        /// <param name="styleXElement"></param>
        /// <param name="conf"></param>
        /// <param name="priceTableDocumentElementList"></param>
        /// <returns>除外した表XML</returns>
        private IEnumerable<XElement> AddExistTitleDocument(IEnumerable<XElement> priceTablePageXElements, XElement styleXElement, MimenixDobokuReaderConf conf, List<MimenixDobokuPriceTableDocumentEntity> priceTableDocumentElementList)
        {
            // Candidate titles are p elements whose l lies strictly within 4 of any of four
            // configured left positions, that carry text, and that sit outside every table. With
            // PriceTableTitleP_l at 40, a paragraph at l 43.9 qualifies and one at 44 does not,
            // unless another of the four positions lies near it. Every p under the pages must
            // carry a parsable l attribute, because l is parsed before any other test.
            var titleNameXElements = priceTablePageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("p"))
                .Where(n => (Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) < conf.PriceTableTitleP_l + 4 && Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.PriceTableTitleP_l - 4)
                     || (Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) < conf.DetailStatementTitleNameP_l + 4 && Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.DetailStatementTitleNameP_l - 4)
                     || (Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) < conf.SpecialPriceTableTitleP_l + 4 && Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.SpecialPriceTableTitleP_l - 4)
                     || (Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) < conf.DetailStatementTitleP_l + 4 && Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.DetailStatementTitleP_l - 4))
                .Where(x => !String.IsNullOrEmpty(x.Value) && !x.Ancestors(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Any());

            // Tables paired with a title. The leftover query at the end compares against this list
            // by reference, so only the exact XElement instances added here are excluded.
            var usedGridList = new List<XElement>();

            foreach (var t in titleNameXElements)
            {
                //フォントサイズがコード用のフォントの場合は除外
                var styleId = t.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(x => !String.IsNullOrEmpty(x.Value) && !String.IsNullOrWhiteSpace(x.Value)).First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("s-id")).Value;
                // The style is looked up by the s-id of the first non-blank run, and the first
                // font size of that style is compared with NotUseCodeFontSize. A size at or above
                // the threshold skips the paragraph. The style sheet must contain a style of that
                // name, since First is used without a default.
                if (Double.Parse(styleXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("style")).First(x => styleId == x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("name")).Value).Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("font")).First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("size")).Value) >= conf.NotUseCodeFontSize)
                {
                    continue;
                }

                var titlePage = AHPDFXMLReaderCore.GetXElementPage(t);
                var titleAttribute_t = Double.Parse(t.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

                // A title opens a new document only if the list is empty, the previous title is on
                // another page, or this title's t is at least PriceTableTitleNameHeight + 3 past
                // the previous title's t. Otherwise the paragraph is ignored. With a previous t of
                // 100 and a height of 20, a title at 122 is ignored and one at 123 starts a new
                // document. Last() always has a title here, because title-less documents are
                // appended only after this pass.
                if (!priceTableDocumentElementList.Any()
                    || priceTableDocumentElementList.Last().PriceTableTitleElement.TitlePage != titlePage
                    || (priceTableDocumentElementList.Last().PriceTableTitleElement.TitleAttribute_t + conf.PriceTableTitleNameHeight + 3) <= titleAttribute_t)
                {
                    // The page element with the same page number as the title. Only its runs are
                    // searched for header text, so a header never takes text from another page.
                    var titleDescendants = priceTablePageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("page")).Where(n => AHPDFXMLReaderCore.GetXElementPage(n) == titlePage).First();

                    // The table top for this title is the smallest t among same-page tables whose
                    // t is greater than the title's. With a title at 120 and tables at 90, 150 and
                    // 400, the result is 150. Min throws when no such table exists on that page.
                    var gridXElement_t = priceTablePageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Where(n => AHPDFXMLReaderCore.GetXElementPage(n) == titlePage && Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) > titleAttribute_t).Min(n => Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));
                    // The table is matched by exact equality of its parsed t, so if two tables on
                    // the page share that t, the first one in document order is used.
                    var priceTableGridXElement = priceTablePageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Where(n => AHPDFXMLReaderCore.GetXElementPage(n) == titlePage && Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == gridXElement_t).FirstOrDefault();
                    // The table is recorded before it is read, so it is left out of the title-less
                    // pass.
                    usedGridList.Add(priceTableGridXElement);

                    // The header band is every non-empty run on the title's page whose t lies
                    // strictly between the title's t minus PriceTableTitleHeight and the table
                    // top. With a title at 120, a height of 10 and a table at 150, runs with t
                    // above 110 and below 150 are kept. The fields below are cut from this band
                    // only.
                    var titleRunXElements = titleDescendants.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(n => Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) > (titleAttribute_t - conf.PriceTableTitleHeight) && Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) < gridXElement_t).Where(n => !String.IsNullOrEmpty(n.Value));

                    //単価表コード
                    var code = PrivizoFormating.ReplacePrivizoFormatStringEx(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(titleRunXElements, top: conf.DeadlineCode_b, right: conf.TitleCodeRun_r, bottom: gridXElement_t - conf.TitleSummaryP_tMax));
                    //単価表名称
                    var name = PrivizoFormating.ReplacePrivizoFormatString(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(titleRunXElements, left: conf.TitleCodeRun_r, top: conf.DeadlineCode_b, right: conf.TitleNameRun_r));
                    //単価表歩掛班員数
                    var bangumiecho = PrivizoFormating.SeparateNumbersUnit(PrivizoFormating.ReplacePrivizoFormatStringEx(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(titleRunXElements, left: conf.TitleSanteisuRun_l, top: conf.DeadlineCode_b, right: conf.TitleQuantityUnitRun_r, bottom: (gridXElement_t - conf.TitleSummaryP_tMax) + 1)));
                    //枝番数
                    var branchNumber = PrivizoFormating.ReplacePrivizoFormatStringEx(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(titleRunXElements, top: gridXElement_t - conf.TitleSummaryP_tMax, right: conf.TitleBranchNumberRun_r, bottom: gridXElement_t));
                    //適用年度版数
                    var applicableYearVersion = PrivizoFormating.ReplacePrivizoFormatStringEx(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(titleRunXElements, left: conf.TitleBranchNumberRun_r, top: gridXElement_t - conf.TitleSummaryP_tMax, right: conf.TitleApplicableYearVersionRun_l - 1, bottom: gridXElement_t));

                    //単価表摘要
                    var summary = PrivizoFormating.ReplacePrivizoFormatStringEx(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(titleRunXElements, left: conf.TitleApplicableYearVersionRun_l, top: gridXElement_t - conf.TitleSummaryP_tMax, bottom: gridXElement_t));
                    // The band is split at the line gridXElement_t - TitleSummaryP_tMax. Code,
                    // name and the bangumiecho pair are read up to that line, with the pair's
                    // limit shifted by 1. Branch number, year version and summary are read from
                    // the last TitleSummaryP_tMax units before the table. With a table top of 200
                    // and TitleSummaryP_tMax of 15, the split line is 185. Columns are divided at
                    // the configured run edges. Only the name is normalized with
                    // ReplacePrivizoFormatString; the other fields use the Ex variant.
                    priceTableDocumentElementList.Add(new MimenixDobokuPriceTableDocumentEntity(
                           new MimenixDobokuPriceTableTitleEntity(titlePage, titleAttribute_t, code, name, bangumiecho.Item1, bangumiecho.Item2, branchNumber, applicableYearVersion, summary)
                         , GetGridContents(priceTableGridXElement, styleXElement, conf)
                         ));
                }
            }
            // Leftover tables are all tables under the page elements, in document order, that were
            // not claimed above. Because the query is deferred, it is evaluated again each time it
            // is enumerated.
            return priceTablePageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Where(x => !usedGridList.Any(y => y == x));
        }

        /// <summary>
        /// 項目見出しを持っていない場合採取
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="priceTableDocumentElementList"></param>
        /// <param name="targetTable"></param>
        /// <param name="targetStyle"></param>
        private void AddNotExistTitleDocument(MimenixDobokuReaderConf conf, List<MimenixDobokuPriceTableDocumentEntity> priceTableDocumentElementList, XElement targetTable, XElement targetStyle)
        {
            // A table without a title is read in full and stored with null as its title entity, so
            // consumers must allow the title to be null on these documents.
            var grid = GetGridContents(targetTable, targetStyle, conf);
            priceTableDocumentElementList.Add(new MimenixDobokuPriceTableDocumentEntity(null, grid));
        }

        #endregion

        /// <summary>
        /// GridElementから項目を取得
        /// </summary>
        /// <param name="gridXElement"></param>
        /// <param name="styleElement"></param>
        /// <param name="conf"></param>
        /// <returns></returns>
        private MimenixDobokuGridContentsEntity GetGridContents(XElement gridXElement, XElement styleElement, MimenixDobokuReaderConf conf)
        {
            // The layout is chosen from the left-column cells, meaning cells whose l text equals
            // the table's l text as strings, not as numbers. A first cell spanning several rows
            // and one column selects the estimate specification layout. Failing that, a first cell
            // spanning one row and several columns selects the price table layout. Failing both,
            // any left cell that is not a merge's first cell selects the detail statement layout.
            // The first test that matches wins, and a table matching none yields no rows.
            var gridCoreList = new List<MimenixDobokuGridContentsCoreEntity>();
            var conditionList = new List<MimenixDobokuConditionEntity>();
            var branchNumberList = new List<MimenixDobokuBranchNumberEntity>();

            //Page
            var page = AHPDFXMLReaderCore.GetXElementPage(gridXElement);

            //見積書仕様書の場合
            if (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Any(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" && Int32.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) > 1 && Int32.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) == 1))
            {
                // In this layout only the first cells of row-spanning merges are item rows. Plain
                // left-column cells are not read as items here.
                var nameCellXElements = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value);

                //二行結合セルは非対応
                var combiningNameCells = nameCellXElements.Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" && Int32.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) > 1 && Int32.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) == 1);
                // Row number within this table. It advances only for rows that pass the sign-run
                // filter, so numbering runs 1, 2, 3 without gaps. With cells A, a sign cell, then
                // B, A gets 1 and B gets 2.
                int i = 0;
                foreach (var combiningNameCell in combiningNameCells)
                {
                    // Both the sign-run test and NameCellReader work on the result of
                    // VerticalCombiningCell rather than on the bare first cell.
                    var combiningNameCellXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(combiningNameCell, gridXElement);

                    //単価表の注番名（見出し代わりになっている）は弾く
                    if (conf.PriceTablePagesSignRuns.Any(x => x == PrivizoFormating.ReplacePrivizoFormatStringEx(combiningNameCellXElement.Value)))
                    {
                        continue;
                    }

                    i++;
                    #region コード・名称・注書き・内訳フラグ

                    // Returns the code, the band name, the text before the note key, and the split
                    // note parts. NameCellReader explains how the code band is detected.
                    var codeInfo = NameCellReader(combiningNameCellXElement, styleElement, conf);

                    #endregion

                    #region 単位

                    // The unit is read from the cell right of the combined name cell, again passed
                    // through VerticalCombiningCell. Unlike the correction factors, an empty unit
                    // is not turned into null.
                    var detailStatementCellUnitXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(combiningNameCellXElement, gridXElement), gridXElement);
                    var unit = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellUnitXElement));

                    #endregion

                    #region 補正係数

                    // Only in this layout is the first correction factor taken one cell down from
                    // the cell right of the unit. The other two layouts read hosei1 directly to
                    // the right of the unit.
                    var detailStatementCellHosei1XElement = AHPDFXMLReaderGridCore.BottomCellMove(AHPDFXMLReaderGridCore.RightCellMove(detailStatementCellUnitXElement, gridXElement), gridXElement);

                    // Every correction factor follows the same rule: raw cell text equal to
                    // String.Empty gives null, and anything else is normalized. The emptiness test
                    // is made on the raw text, so text that normalizes to nothing is kept as
                    // whatever normalization returns rather than null.
                    string hosei1 = String.Empty;
                    if (AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei1XElement) == String.Empty)
                    {
                        hosei1 = null;
                    }
                    else
                    {
                        hosei1 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei1XElement));
                    }


                    // The second factor is found to the right of hosei1's cell and combined
                    // vertically, so any shift in where hosei1 is found moves hosei2 and hosei3
                    // with it.
                    var detailStatementCellHosei2XElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(detailStatementCellHosei1XElement, gridXElement), gridXElement);
                    string hosei2 = String.Empty;
                    if (AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei2XElement) == String.Empty)
                    {
                        hosei2 = null;
                    }
                    else
                    {
                        hosei2 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei2XElement));
                    }

                    // The third factor is the next cell to the right, without vertical combining.
                    var detailStatementCellHosei3XElement = AHPDFXMLReaderGridCore.RightCellMove(detailStatementCellHosei2XElement, gridXElement);
                    string hosei3 = String.Empty;
                    if (AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei3XElement) == String.Empty)
                    {
                        hosei3 = null;
                    }
                    else
                    {
                        hosei3 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei3XElement));
                    }
                    #endregion

                    #region 有効桁

                    // The effective-digit text comes from the cell four moves right of the unit
                    // cell, read by GetCellRun_AreaSplit with argument 1. The offset counts from
                    // the unit, so the downward move used for hosei1 does not shift it.
                    var validTtxt = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(detailStatementCellUnitXElement, gridXElement, 4), 1);

                    #endregion

                    // Every row carries the table's page and its kept-row number, so rows from
                    // different tables can be told apart.
                    gridCoreList.Add(new MimenixDobokuGridContentsCoreEntity(page, i, codeInfo.Code, codeInfo.Name, codeInfo.Notes, codeInfo.BreakdownFlg, unit, hosei1, hosei2, hosei3, validTtxt));
                }
            }
            //単価表の場合
            else if (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Any(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" && Int32.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) == 1 && Int32.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) > 1))
            {
                // In the price table layout, item rows are the left-column cells that are not the
                // first cell of a merge. This leaves out the column-spanning first cells that
                // selected this layout; those are read later for conditions and branch numbers.
                var nameCellXElements = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value != "true");

                // Counts kept rows only, as in the first layout.
                int i = 0;
                foreach (var nameCellXElement in nameCellXElements)
                {
                    //tableXElementにNameCellが２つ以上あると複数回取得される
                    //注番は弾く
                    if (conf.PriceTablePagesSignRuns.Any(x => x == PrivizoFormating.ReplacePrivizoFormatStringEx(nameCellXElement.Value)))
                    {
                        continue;
                    }

                    // Vertical combining happens after the sign-run test, which here checks the
                    // bare cell's text.
                    var combiningNameCellXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(nameCellXElement, gridXElement);

                    i++;
                    #region コード・名称・注書き・内訳フラグ

                    var codeInfo = NameCellReader(combiningNameCellXElement, styleElement, conf);

                    #endregion

                    #region 単位

                    // Unlike the first layout, the unit cell is found from the bare name cell, not
                    // from the combined one.
                    var detailStatementCellUnitXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(nameCellXElement, gridXElement), gridXElement);
                    var unit = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellUnitXElement));

                    #endregion

                    #region 補正係数
                    // Here hosei1 is the cell directly right of the unit, with no downward move.
                    var detailStatementCellHosei1XElement = AHPDFXMLReaderGridCore.RightCellMove(detailStatementCellUnitXElement, gridXElement);
                    string hosei1 = String.Empty;
                    if (AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei1XElement) == String.Empty)
                    {
                        hosei1 = null;
                    }
                    else
                    {
                        hosei1 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei1XElement));
                    }

                    // Read the same way as in the first layout, starting from this layout's hosei1
                    // cell.
                    var detailStatementCellHosei2XElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(detailStatementCellHosei1XElement, gridXElement), gridXElement);
                    string hosei2 = String.Empty;
                    if (AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei2XElement) == String.Empty)
                    {
                        hosei2 = null;
                    }
                    else
                    {
                        hosei2 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei2XElement));
                    }

                    // The third factor is the next cell to the right, without combining.
                    var detailStatementCellHosei3XElement = AHPDFXMLReaderGridCore.RightCellMove(detailStatementCellHosei2XElement, gridXElement);
                    string hosei3 = String.Empty;
                    if (AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei3XElement) == String.Empty)
                    {
                        hosei3 = null;
                    }
                    else
                    {
                        hosei3 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei3XElement));
                    }
                    #endregion

                    #region 有効桁

                    // The same four-step offset from the unit cell as in the other layouts.
                    var validTtxt = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(detailStatementCellUnitXElement, gridXElement, 4), 1);

                    #endregion

                    // Rows of this layout share the entity shape of the other layouts, so
                    // consumers cannot tell which layout produced a row.
                    gridCoreList.Add(new MimenixDobokuGridContentsCoreEntity(page, i, codeInfo.Code, codeInfo.Name, codeInfo.Notes, codeInfo.BreakdownFlg, unit, hosei1, hosei2, hosei3, validTtxt));
                }
            }//細目書の場合

            else if (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Any(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value != "true"))
            {
                // The detail statement layout reads every left-column cell. It is reached only
                // when no left cell is a first cell of either merge shape tested above.
                var nameCellXElements = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value);

                int i = 0;
                foreach (var nameCellXElement in nameCellXElements)
                {
                    //tableXElementにNameCellが２つ以上あると複数回取得される
                    //注番は弾く
                    if (conf.PriceTablePagesSignRuns.Any(x => x == PrivizoFormating.ReplacePrivizoFormatStringEx(nameCellXElement.Value)))
                    {
                        continue;
                    }

                    // Each cell is combined vertically before its code and name are read.
                    var combiningNameCellXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(nameCellXElement, gridXElement);

                    i++;
                    #region コード・名称・注書き・内訳フラグ

                    var codeInfo = NameCellReader(combiningNameCellXElement, styleElement, conf);

                    #endregion

                    #region 単位

                    // As in the price table layout, the unit is found to the right of the bare
                    // name cell.
                    var detailStatementCellUnitXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(nameCellXElement, gridXElement), gridXElement);
                    var unit = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellUnitXElement));

                    #endregion

                    #region 補正係数
                    // hosei1 is the cell directly right of the unit.
                    var detailStatementCellHosei1XElement = AHPDFXMLReaderGridCore.RightCellMove(detailStatementCellUnitXElement, gridXElement);
                    string hosei1 = String.Empty;
                    if (AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei1XElement) == String.Empty)
                    {
                        hosei1 = null;
                    }
                    else
                    {
                        hosei1 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei1XElement));
                    }

                    var detailStatementCellHosei2XElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(detailStatementCellHosei1XElement, gridXElement), gridXElement);
                    string hosei2 = String.Empty;
                    if (AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei2XElement) == String.Empty)
                    {
                        hosei2 = null;
                    }
                    else
                    {
                        hosei2 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei2XElement));
                    }

                    var detailStatementCellHosei3XElement = AHPDFXMLReaderGridCore.RightCellMove(detailStatementCellHosei2XElement, gridXElement);
                    string hosei3 = String.Empty;
                    if (AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei3XElement) == String.Empty)
                    {
                        hosei3 = null;
                    }
                    else
                    {
                        hosei3 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailStatementCellHosei3XElement));
                    }
                    #endregion

                    #region 有効桁

                    // The same four-step offset from the unit cell as in the other layouts.
                    var validTtxt = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(detailStatementCellUnitXElement, gridXElement, 4), 1);

                    #endregion

                    // Numbering restarts at 1 for each table, because i is local to this call.
                    gridCoreList.Add(new MimenixDobokuGridContentsCoreEntity(page, i, codeInfo.Code, codeInfo.Name, codeInfo.Notes, codeInfo.BreakdownFlg, unit, hosei1, hosei2, hosei3, validTtxt));
                }
            }


            //施工条件・入力値
            if (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Any(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" && Int32.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) == 1 && Int32.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) > 1))
            {
                // Conditions and branch numbers are gathered from column-spanning first cells in
                // the left column, whatever layout produced the rows above. A table read as an
                // estimate specification that also has such a cell contributes them too.
                foreach (var cell in gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" && Int32.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) == 1 && Int32.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) > 1))
                {
                    // A cell whose normalized text contains the normalized condition key is read
                    // as a condition block. Only cells without that key are tested for the
                    // branch-number key, so a cell holding both keys is treated as conditions.
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(cell)).IndexOf(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementCell_ConditionKey)) >= 0)
                    {
                        var nameCellXElements = cell.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(n => !String.IsNullOrEmpty(n.Value));
                        // The row height for grouping comes from the first non-empty run of the
                        // cell.
                        var rowHeight = AHPDFXMLReaderCore.GetNewLineStandardVerticalSize(nameCellXElements.FirstOrDefault());
                        var rows = new List<IEnumerable<XElement>>();
                        // TGrouping fills rows, which starts empty and is passed by ref, with the
                        // cell's runs grouped into lines by that height.
                        AHPDFXMLReaderCore.TGrouping(ref rows, nameCellXElements, rowHeight);

                        foreach (var row in rows)
                        {
                            // The line containing the condition key itself is skipped; every other
                            // line becomes one condition.
                            if (PrivizoFormating.ReplacePrivizoFormatStringEx(String.Concat(row.Select(n => n.Value))).IndexOf(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementCell_ConditionKey)) < 0)
                            {
                                // Each line is split by run l into four columns: up to
                                // ConditionName_l - 1, ConditionName_l to InputValue_l - 1,
                                // InputValue_l to ConditionValuee_r - 1, and from
                                // ConditionValuee_r on. With those at 100, 300 and 400, runs at
                                // 50, 150, 350 and 450 fill the columns in turn, and a run at 99.5
                                // fits none and is dropped. Columns one, two and four become null
                                // when their normalized text is empty. Column three is passed as
                                // raw concatenated text, never normalized or nulled.
                                conditionList.Add(new MimenixDobokuConditionEntity(
                                   PrivizoFormating.ReplacePrivizoFormatStringEx(String.Concat(row.Where(x => Double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) <= conf.DetailStatementCellConditionName_l - 1).Select(n => n.Value))) == String.Empty ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(String.Concat(row.Where(x => Double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) <= conf.DetailStatementCellConditionName_l - 1).Select(n => n.Value)))
                                 , PrivizoFormating.ReplacePrivizoFormatString(String.Concat(row.Where(x => Double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) >= conf.DetailStatementCellConditionName_l && Double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) <= conf.DetailStatementCellConditionInputValue_l - 1).Select(n => n.Value))) == String.Empty ? null : PrivizoFormating.ReplacePrivizoFormatString(String.Concat(row.Where(x => Double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) >= conf.DetailStatementCellConditionName_l && Double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) <= conf.DetailStatementCellConditionInputValue_l - 1).Select(n => n.Value)))
                                 , String.Concat(row.Where(x => Double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) >= conf.DetailStatementCellConditionInputValue_l && Double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) <= conf.DetailStatementCellConditionConditionValuee_r - 1).Select(n => n.Value))
                                 , PrivizoFormating.ReplacePrivizoFormatString(String.Concat(row.Where(x => Double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) >= conf.DetailStatementCellConditionConditionValuee_r).Select(n => n.Value))) == String.Empty ? null : PrivizoFormating.ReplacePrivizoFormatString(String.Concat(row.Where(x => Double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) >= conf.DetailStatementCellConditionConditionValuee_r).Select(n => n.Value)))
                                   ));
                            }
                        }
                    }
                    else if (PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(cell)).IndexOf(conf.DetailStatementCell_BranchNumberKey) >= 0)
                    {
                        // The presence test above uses the key as configured. Here the normalized
                        // key is removed from the raw cell text, the remainder is normalized, and
                        // it is split on BranchNumbersSplitWord. Empty pieces are kept, so a
                        // trailing separator yields a branch number entity with empty text.
                        foreach (var txt in PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).Replace(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementCell_BranchNumberKey), String.Empty)).Split(conf.BranchNumbersSplitWord))
                        {
                            branchNumberList.Add(new MimenixDobokuBranchNumberEntity(txt));
                        }
                    }
                }
            }
            // Each list is empty rather than null when nothing matched, so a table that fits no
            // layout still yields an entity with no rows.
            return new MimenixDobokuGridContentsEntity(gridCoreList, conditionList, branchNumberList);
        }

        /// <summary>
        /// 単価表コードセルを抽出
        /// 全国統一コード又は管内相互調整コードのセルを抽出
        /// </summary>
        /// <param name="combiningNameCellXElement"></param>
        /// <param name="styleElement"></param>
        /// <returns></returns>
        private (string Code, string Name, string Notes, IEnumerable<string> BreakdownFlg) NameCellReader(XElement combiningNameCellXElement, XElement styleElement, MimenixDobokuReaderConf conf)
        {
            // The start line for the full-name read. It stays at the cell's own t unless a code
            // band is detected, in which case it moves past the band.
            double newNameCellXline = Double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
            // Code and name stay String.Empty unless a code band is found, so they are never null
            // in the returned tuple.
            string code = String.Empty;
            string name = String.Empty;

            // Non-blank runs grouped by style id. A single style skips band detection entirely.
            var styleList = combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(x => !String.IsNullOrEmpty(x.Value) && !String.IsNullOrWhiteSpace(x.Value)).GroupBy(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("s-id")).Value);

            // With several styles, the styles whose first font size equals the minimum of
            // those sizes are treated as the code font.
            if (styleList.Count() > 1)
            {
                //フォントサイズ判定のため
                var xmlStyles = styleElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("style"))
                    .Where(x => styleList.Select(y => y.Key).ToList().Contains(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("name")).Value));

                //最小のフォントサイズを取得
                var minFontSizeStyle = xmlStyles.Where(x => Double.Parse(x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("font")).Attributes(AHPDFXMLReaderCore.AHPDFXMLNamespace("size")).First().Value) == xmlStyles.Min(y => Double.Parse(y.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("font")).Attributes(AHPDFXMLReaderCore.AHPDFXMLNamespace("size")).First().Value)));

                //フォントサイズが最小になっているStyleのRunが連続している最小のflatten_cell_idGroup（コードセル）判定
                var minFontSizeStyleIsContinue = styleList.Where(x => minFontSizeStyle.Attributes(AHPDFXMLReaderCore.AHPDFXMLNamespace("name")).Select(y => y.Value).Contains(x.Key));
                // Runs are split into groups using the smallest-font styles and groups using all
                // other styles.
                var notMinFontSizeStyleIsContinue = styleList.Where(x => !minFontSizeStyle.Attributes(AHPDFXMLReaderCore.AHPDFXMLNamespace("name")).Select(y => y.Value).Contains(x.Key));

                //codeCell以下判定
                var compareCode = Double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b;
                // compareCode is the cell's t plus
                // DetailStatementGridNameCellSerialNumberCodeDistance_b. With the cell at 300 and
                // a distance of 8, it is 308. isMinCodeCellSame is true when any small-font run
                // has t greater than 308, and isMinCodeCellCodeSame is true when any other-font
                // run has t less than 308.
                var isMinCodeCellSame = minFontSizeStyleIsContinue.Any(x => x.Any(n => compareCode < Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));
                var isMinCodeCellCodeSame = notMinFontSizeStyleIsContinue.Any(x => x.Any(n => compareCode > Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));

                //内訳書の場合
                if (!isMinCodeCellSame && !isMinCodeCellCodeSame)
                {
                    // A band is read only when both flags are false. If the band's runs, those
                    // with b less than compareCode, pass IsStringDistance with the configured
                    // distance, the band yields a code left of DetailStatementGridNameCellCode_l
                    // and a name from that line rightward. Otherwise the band yields only the
                    // code.
                    if (AHPDFXMLReaderUtility.IsStringDistance(combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(n => Double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b > Double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value)).Where(x => !String.IsNullOrEmpty(x.Value)), conf.DetailStatementGridNameCellSerialNumberCode_distance))
                    {
                        code = PrivizoFormating.ReplacePrivizoFormatStringEx(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), top: Double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value), right: conf.DetailStatementGridNameCellCode_l - 1, bottom: (Double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b)));
                        name = PrivizoFormating.ReplacePrivizoFormatStringEx(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), left: conf.DetailStatementGridNameCellCode_l, top: Double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value), bottom: (Double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b)));
                    }
                    else
                    {
                        code = PrivizoFormating.ReplacePrivizoFormatStringEx(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), top: Double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value), right: conf.DetailStatementGridNameCellCode_l - 1, bottom: (Double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b)));
                    }
                    // Moving the start line past the band keeps the code and band name out of
                    // fullName. In the example above, fullName is read from 308.
                    newNameCellXline = (Double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b);

                }
            }

            //名称・内訳フラグ
            //名称は項目名称以前のセルからわかる
            //内訳フラグは項目名称以降のセル
            var fullName = PrivizoFormating.ReplacePrivizoFormatString(XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), top: newNameCellXline));
            string notes = String.Empty;
            List<string> noteList = new List<string>();
            // fullName is split at the first occurrence of the normalized note key. The text
            // before it becomes notes. The text after it, with every copy of the key removed, is
            // split on each character of the normalized split key into noteList. With key K and
            // split key '/', 'ExcavationKa/b' gives notes 'Excavation' and the list a, b. Without
            // the key, notes is the whole fullName and the list is empty.
            var notesKeyIndex = fullName.IndexOf(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementNameNewLine_ConditionKey));
            if (notesKeyIndex < 0)
            {
                notes = fullName;
            }
            else
            {
                notes = fullName.Substring(0, notesKeyIndex);
                // Split keeps empty parts, so adjacent separators add an empty entry to the list.
                foreach (var x in fullName.Substring(notesKeyIndex).Replace(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementNameNewLine_ConditionKey), String.Empty).Split(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementNameNewLine_ConditionSplitKey).ToCharArray()))
                {
                    noteList.Add(x);
                }
            }

            // The cell's text before the note key is returned as Notes, and the split parts as
            // BreakdownFlg. Name holds only the band name, so when no band was read the item's
            // wording is in Notes while Name is empty.
            return (code, name, notes, noteList);
        }
    }
}
