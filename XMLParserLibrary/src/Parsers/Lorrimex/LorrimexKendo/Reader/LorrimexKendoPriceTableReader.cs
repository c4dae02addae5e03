/*
 * Builds price-table documents from the given pages by pairing each table heading with the first
 * grid just below it. Each document holds the heading text, the grid's detail rows and the
 * condition lines under the grid or heading. Grids that no heading claimed are then read without a
 * title, but only when their top-left text holds 東京単価. A final pass reads the remaining J-code
 * lines as conditions tied to no table. All text is cut from page runs using coordinate boxes
 * built from element attributes and config offsets. UsedConditionLine links the passes: every
 * condition line already consumed is recorded so that later passes skip it.
 */
using Newtonsoft.Json;
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;
using static XMLParserLibrary.Core.AHPDFXMLReaderAbsoluteUtility;
using static XMLParserLibrary.Core.AHPDFXMLReaderCore;
using static XMLParserLibrary.Core.AHPDFXMLReaderGridCore;
using static XMLParserLibrary.Core.AHPDFXMLReaderGridUtility;
using static XMLParserLibrary.Core.AHPDFXMLReaderUtility;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
    /// <summary>
    /// Both lists live as long as the reader and are never cleared by GetDocuments, so a reused
    /// instance keeps earlier entries. UsedConditionLine is matched by element reference, and
    /// FloatedConditions gets one inner list per floating condition line.
    /// </summary>
    internal class LorrimexKendoPriceTableReader
    {
        /// <summary>条件コンテンツ毎回読み込み対策</summary>
        private List<List<LorrimexKendoPriceTableConditionEntity>> FloatedConditions = new List<List<LorrimexKendoPriceTableConditionEntity>>();

        /// <summary>読み込んでいる見出しに紐ついている、条件の線を見逃さないための記録用</summary>
        private List<XElement> UsedConditionLine = new List<XElement>();

        /// <summary>
        /// 単価表データ取得
        /// </summary>
        /// <param name="pageXElements">対象ページのXElement</param>
        /// <param name="conf">コンフィグデータ</param>
        /// <returns>物件データ</returns>
        internal (LorrimexKendoPriceTableDocumentEntity[], List<List<LorrimexKendoPriceTableConditionEntity>>) GetDocuments(IEnumerable<XElement> pageXElements, LorrimexKendoReaderConf conf)
        {
            // Count() walks the whole sequence. A null or empty input returns two nulls rather
            // than empty collections, so callers must check both tuple items.
            if (pageXElements == null || pageXElements.Count() < 1)
            {
                return (null, null);
            }
            List<LorrimexKendoPriceTableDocumentEntity> returnDocumentEntitys = new List<LorrimexKendoPriceTableDocumentEntity>();

            // 単価表のグリッドが見つかり、見出し行として処理したグリッド（後で、条件とかを作るときに除外するため）
            List<XElement> usedGridList = new List<XElement>();

            // 単価表見出しのヘッダーを探す
            IEnumerable<XElement> priceTableTitleHeaders_p = LorrimexKendoReaderUtility.GetPagesPriceTableTitleHeaders_p(pageXElements);

            // titleCount rises for every heading met, including skipped ones, so the numbers
            // stored in title entities can have gaps.
            int titleCount = 0;
            // Set after a heading whose grid holds 東京単価, and reset only when a heading produces a
            // document. While it is set, a later heading with no grid is ignored instead of adding
            // its conditions to the previous document.
            bool isProcessed = false;

            // Headings are handled in the order the utility returns them, and the grid-less branch
            // relies on that order to reach the right previous document.
            foreach (XElement priceTableTitleHeader_p in priceTableTitleHeaders_p)
            {
                titleCount++;
                // The heading's first line carries the title text; First throws if the heading
                // contains no line element.
                XElement line = priceTableTitleHeader_p.Descendants(AHPDFXMLNamespace("line")).First();
                // The grid chosen next is the first table on this page whose top is below the
                // heading's top and less than PriceTableAreaDistanceY_TitleAreaToNextArea below
                // the heading's bottom; a larger t is lower on the page. With a heading bottom of
                // 120 and a limit of 30, a table at t = 140 qualifies and one at t = 160 does not.
                int page = GetXElementPage(priceTableTitleHeader_p);

                // 単価表見出しのヘッダーから最初に見つかったGridを拾う
                XElement gridXElement = pageXElements.DescendantsAndSelf(AHPDFXMLNamespace("table"))
                                        .Where(n => GetXElementPage(n) == page
                                                 && double.Parse(n.Attribute(AHPDFXMLNamespace("t")).Value) > double.Parse(priceTableTitleHeader_p.Attribute(AHPDFXMLNamespace("t")).Value)
                                                 && double.Parse(n.Attribute(AHPDFXMLNamespace("t")).Value) - double.Parse(priceTableTitleHeader_p.Attribute(AHPDFXMLNamespace("b")).Value) < conf.PriceTableAreaDistanceY_TitleAreaToNextArea)
                                        .FirstOrDefault();

                // 見出しを含んでいるページ
                XElement pageXElement = pageXElements.DescendantsAndSelf(AHPDFXMLNamespace("page")).Where(n => GetXElementPage(n) == page).First();

                // 見出し情報が取得できた場合の処理
                if (gridXElement != null)
                {
                    // Recorded before any other check, so the later pass over unclaimed tables
                    // never reads this grid, even when the heading itself is skipped.
                    usedGridList.Add(gridXElement);

                    // 東京単価のテキスト（東京単価）が含まれているGridの場合にはスキップ
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(GetRowOrCellRun(RightCellMove(gridXElement.Descendants(AHPDFXMLNamespace("cell")).Where(n =>
                        n.Attribute(AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLNamespace("l")).Value).First(), gridXElement))).Contains("東京単価"))
                    {
                        // The test above reads the cell to the right of the first cell lying on
                        // the grid's left edge. Reaching here means this heading is matched to a
                        // 東京単価 grid.
                        isProcessed = true;

                        // 今処理しているグリッドが、入力ポイント説明とかそういうGridの場合には、該当ページの条件を拾わない
                        bool isPoint = false;
                        IEnumerable<XElement> leftFirstCells = new List<XElement>();

                        if (gridXElement != null)
                        {
                            // Left-edge cells flagged bound-first are the cells that start a row
                            // span; only the last one is tested.
                            leftFirstCells = gridXElement.Descendants(AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLNamespace("l")).Value
                                                                                                                           && n.Attribute(AHPDFXMLNamespace("bound-first"))?.Value == "true");

                            if (leftFirstCells.LastOrDefault() != null)
                            {
                                XElement line_p = leftFirstCells.LastOrDefault().DescendantsAndSelf(AHPDFXMLNamespace("line")).FirstOrDefault();
                                // When the last such cell's first line reaches past the cell's
                                // right edge, the grid is treated as a point-input explanation.
                                // GetConditionContentsEntity applies the same test.
                                if (line_p != null && double.Parse(line_p.Attribute(AHPDFXMLNamespace("r")).Value) > double.Parse(leftFirstCells.LastOrDefault().Attribute(AHPDFXMLNamespace("r")).Value))
                                {
                                    isPoint = true;
                                }
                            }
                        }

                        // The lines inside that last cell are only marked as used here, so the
                        // final J-code pass will not read them; no conditions are built for this
                        // heading.
                        if (isPoint == true)
                        {
                            // 条件が含まれてるLineを記録しておかないと、条件読込時に再度の処理が走ってしまう
                            UsedConditionLine.AddRange(leftFirstCells.LastOrDefault().DescendantsAndSelf(AHPDFXMLNamespace("line")).ToList());

                            // 点入力説明とかが含まれているため、スキップ
                            continue;
                        }

                        // 見出しの下部に線が存在しているかで、條件の記録を行うかどうかの判定をする
                        IEnumerable<XElement> conditionContinueLines = LorrimexKendoReaderUtility.GetLineUnderXElement(gridXElement, pageXElement);
                        // With no lines under the grid there is nothing to mark, so the heading is
                        // dropped.
                        if (conditionContinueLines == null || conditionContinueLines.Any() == false)
                        {
                            // 見出し下部に対象の条件の線が無いため、処理しない
                            continue;
                        }

                        // 条件が含まれてるLineを記録しておかないと、条件読込時に再度の処理が走ってしまう
                        UsedConditionLine.AddRange(conditionContinueLines);
                        // Every 東京単価 branch ends in continue, so such a heading never yields a
                        // document. Only the lines under its grid are recorded.
                        continue;
                    }
                }
                else
                {
                    // 見出しに下にグリッドがあり条件の線がなければ、処理が一回走っているので、再度処理は行わない
                    if (isProcessed == true)
                    {
                        // A grid-less heading that follows a 東京単価 heading contributes nothing.
                        continue;
                    }

                    // 見出し直下の条件を、直前の単価表の条件として追加する
                    List<LorrimexKendoPriceTableConditionEntity> addPriceTableConditionEntites = GetConditionContentsEntity(priceTableTitleHeader_p, null, pageXElement, conf);
                    // The conditions under a grid-less heading are appended to the most recently
                    // built document, when one exists. No title entity is created
                    // for this heading.
                    returnDocumentEntitys.LastOrDefault()?.ConditionContentsElements.AddRange(addPriceTableConditionEntites);
                    continue;
                }

                //
                // 範囲文字列取得
                //
                double t = double.Parse(line.Attribute(AHPDFXMLNamespace("l")).Value) + conf.PriceTableTitleWidth_TitleNumberCode;
                string raw文字列_p = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(line.Descendants(AHPDFXMLNamespace("run")), null, null, t, null));
                string raw文字列_s = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(line.Descendants(AHPDFXMLNamespace("run")), t, null, conf.PriceTableTitleBoundaryPositionX_CategoryToCorrection, null));
                // The heading line is cut into four side-by-side bands at successive config
                // boundaries. Each call passes only left and right limits and null for the
                // vertical ones, so all runs of the line are candidates.
                string raw文字列_c = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(line.Descendants(AHPDFXMLNamespace("run")), conf.PriceTableTitleBoundaryPositionX_CategoryToCorrection, null, conf.PriceTableTitleBoundaryPositionX_CorrectionToSanteisu, null));
                string raw文字列_sa = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(line.Descendants(AHPDFXMLNamespace("run")), conf.PriceTableTitleBoundaryPositionX_CorrectionToSanteisu, null, conf.PriceTableTitleBoundaryPositionX_SanteisuEndPoint, null));

                //
                // 改訂区分、保存ボタン判定
                //
                XElement lineFirst = GetNextLine(line, pageXElement);
                // lineFirst is the line after the heading line on the page, and its text left of
                // PriceTableTitleBoundaryPositionX_CodeToName becomes raw文字列_h.
                string raw文字列_h = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(lineFirst.Descendants(AHPDFXMLNamespace("run")), null, null, conf.PriceTableTitleBoundaryPositionX_CodeToName, null));
                // raw文字列_i is searched across all runs on the page rather than within lineFirst.
                // The box runs from PriceTableTitleDistanceY_NameTopToLineTop above lineFirst's
                // top to PriceTableTitleDistanceY_LineBottomToNameBottom below it, so name text
                // drawn outside the line element is still caught.
                string raw文字列_i = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLNamespace("run")), conf.PriceTableTitleBoundaryPositionX_CodeToName, double.Parse(lineFirst.Attribute(AHPDFXMLNamespace("t")).Value) - conf.PriceTableTitleDistanceY_NameTopToLineTop, conf.PriceTableTitleBoundaryPositionX_NameToApplicableYearVersion, double.Parse(lineFirst.Attribute(AHPDFXMLNamespace("t")).Value) + conf.PriceTableTitleDistanceY_LineBottomToNameBottom));

                //
                // 適用年＋版判定
                //
                string raw文字列_j = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(lineFirst.Descendants(AHPDFXMLNamespace("run")), conf.PriceTableTitleBoundaryPositionX_NameToApplicableYearVersion, null, null, null));
                // raw文字列_j and raw文字列_k take the text right of the year/version boundary on
                // lineFirst and on the line after it. Two lines must therefore follow the heading
                // line on the page.
                string raw文字列_k = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(GetNextLine(lineFirst, pageXElement).Descendants(AHPDFXMLNamespace("run")), conf.PriceTableTitleBoundaryPositionX_NameToApplicableYearVersion, null, null, null));

                // The ten strings are passed in the order they were cut from left to right and top
                // to bottom.
                LorrimexKendoPriceTableTitleEntity returnPriceTableTitleEntity = new LorrimexKendoPriceTableTitleEntity(titleCount, page, raw文字列_p, raw文字列_s, raw文字列_c, raw文字列_sa, raw文字列_h, raw文字列_i, raw文字列_j, raw文字列_k);

                //
                // 単価表の行コンテンツ取得
                //
                List<LorrimexKendoPriceTableDetailEntity> returnPriceTableDetailEntities = GetGridContentsEntity(gridXElement, pageXElement, conf);

                //
                // 単価表（見出し直下）の條件コンテンツ取得
                //
                List<LorrimexKendoPriceTableConditionEntity> returnPriceTableConditionEntites = GetConditionContentsEntity(priceTableTitleHeader_p, gridXElement, pageXElement, conf);

                // Only this path builds a titled document, and it clears isProcessed so the next
                // grid-less heading attaches its conditions here.
                returnDocumentEntitys.Add(new LorrimexKendoPriceTableDocumentEntity(returnPriceTableTitleEntity, returnPriceTableDetailEntities, returnPriceTableConditionEntites));
                isProcessed = false;
            }

            // 単価表として見つけられなかったテーブル
            foreach (XElement notCompatibleTable in pageXElements.DescendantsAndSelf(AHPDFXMLNamespace("table")).Where(x => usedGridList.Any(y => y == x) == false))
            {
                // Reads the tables that no heading claimed, but only those whose cell next to the
                // first left-edge cell contains 東京単価; the other unclaimed tables are ignored.
                if (PrivizoFormating.ReplacePrivizoFormatStringEx(GetRowOrCellRun(RightCellMove(notCompatibleTable.Descendants(AHPDFXMLNamespace("cell")).Where(n =>
                        n.Attribute(AHPDFXMLNamespace("l")).Value == notCompatibleTable.Attribute(AHPDFXMLNamespace("l")).Value).First(), notCompatibleTable))).Contains("東京単価"))
                {
                    int page = GetXElementPage(notCompatibleTable);

                    // First throws if no page element carries the table's page number.
                    XElement pageElement = pageXElements.DescendantsAndSelf(AHPDFXMLNamespace("page")).Where(n => GetXElementPage(n) == page).First();
                    //
                    // 単価表の行コンテンツ取得
                    //
                    List<LorrimexKendoPriceTableDetailEntity> returnPriceTableDetailEntities = GetGridContentsEntity(notCompatibleTable, pageElement, conf);

                    //
                    // 単価表（見出し直下）の條件コンテンツ取得
                    //
                    List<LorrimexKendoPriceTableConditionEntity> returnPriceTableConditionEntites = GetConditionContentsEntity(null, notCompatibleTable, pageElement, conf);

                    // A null title marks a document built from a grid without a heading.
                    returnDocumentEntitys.Add(new LorrimexKendoPriceTableDocumentEntity(null, returnPriceTableDetailEntities, returnPriceTableConditionEntites));
                }
            }

            // 見出しと紐ついていなかったり、単価表でないテーブルに関連づいた線に対してのみ条件を取得を行う
            // ※　見出し直下の線については、GetConditionContentsEntityの中で処理しているため、ここでは処理しない
            foreach (XElement notCompatibleCondition in pageXElements.DescendantsAndSelf(AHPDFXMLNamespace("line")).Where(x =>
                x != null
             && Regex.IsMatch(x.Value, "^J[0-9]{2}.*$")
             && UsedConditionLine.Any(y => y == x) == false
             && double.Parse(x.Attribute(AHPDFXMLNamespace("l")).Value) < conf.PriceTableConditionBoundaryPositionX_ConditionCodeToConditionName
             && double.Parse(x.Attribute(AHPDFXMLNamespace("r")).Value) > conf.PriceTableTitleBoundaryPositionX_CategoryToCorrection
             && double.Parse(x.Attribute(AHPDFXMLNamespace("b")).Value) < conf.PageFooter_t))
            {
                // Candidate lines have text starting with J and two digits and were not consumed
                // earlier. Each one's left edge lies before the condition code/name boundary, its
                // right edge passes PriceTableTitleBoundaryPositionX_CategoryToCorrection, and its
                // bottom is above PageFooter_t. This pass must run last, because it relies on the
                // two earlier loops having filled UsedConditionLine.
                int page = GetXElementPage(notCompatibleCondition);
                // The page is searched among the input elements themselves, not their descendants.
                // The call below discards its result, because with neither title nor grid the
                // entities reach the caller only through FloatedConditions.
                XElement pageElement = pageXElements.FirstOrDefault(x => GetXElementPage(x) == page);
                //
                // 単価表（見出し直下）の條件コンテンツ取得
                //
                GetConditionContentsEntity(null, null, pageElement, conf, notCompatibleCondition);
            }

            // FloatedConditions is returned as the field itself, not a copy, and UsedConditionLine
            // still holds this call's lines afterwards.
            return (returnDocumentEntitys.ToArray(), FloatedConditions);
        }

        /// <summary>
        /// グリッド部分のコンテンツエンティティ取得
        /// </summary>
        /// <param name="gridXElement">グリッド部分のXElement</param>
        /// <param name="pageXElement">グリッド部分を含んでいるPage部分のXElement</param>
        /// <param name="conf">コンフィグデータ</param>
        /// <returns>単価表単一行データの配列</returns>
        private List<LorrimexKendoPriceTableDetailEntity> GetGridContentsEntity(XElement gridXElement, XElement pageXElement, LorrimexKendoReaderConf conf)
        {
            // Builds one detail entity per row pair in the grid. Each value is read from a
            // neighbouring cell reached by right or bottom moves, or from a page-run box built
            // from cell edges and config offsets.
            List<LorrimexKendoPriceTableDetailEntity> returnPriceTableDetailEntities = new List<LorrimexKendoPriceTableDetailEntity>();

            //
            // Gridの左端「絶対１行５セル」のセル部分を取得
            //　理由：　セルは上下左右を描画しようとしているので、結合していると上下にも描画してくるため、「絶対１行５セル」に対して取得しなおす。
            //
            IEnumerable<XElement> leftFirstCells = gridXElement.Descendants(AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLNamespace("l")).Value
                                                                                                                && n.Attribute(AHPDFXMLNamespace("bound-first"))?.Value == "true");

            // 単価表データカウンタ
            int detailCount = 0;

            // Each bound-first left-edge cell starts a drawn row, and table rows are drawn in
            // pairs. The second row of a pair is recognised because its first line extends past
            // the cell's right edge.
            foreach (XElement leftFirstCell in leftFirstCells)
            {
                // 最大の偶数行セクションのLineを取得 (どうも２行くくりで描かれてるらしくて、２行目の右側が無くて、Gridより短い)
                XElement line = leftFirstCell.DescendantsAndSelf(AHPDFXMLNamespace("line")).FirstOrDefault();

                // 偶数行（２行目）は飛ばす
                if (line != null && double.Parse(line.Attribute(AHPDFXMLNamespace("r")).Value) > double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("r")).Value))
                {
                    // The second row of a pair is read later through GetNextRowsLeftCell, not on
                    // its own pass.
                    continue;
                }

                detailCount++;
                // detailCount counts only kept rows, so rows are numbered 1, 2, 3 even though
                // drawn rows alternate. The copy fixes this row's value.
                int detailCount_p = detailCount;

                int page_p = GetXElementPage(gridXElement);

                // 単価表 見積コード・文字列取る際に、右の列と結合している場合には右の列に被らないようにして見積コード、内容取得処理を行う
                string raw文字列_d = string.Empty;
                string raw文字列_e = string.Empty;

                // 単価表 見積コード、名称　に対して、文字列の左側から文字列の先頭までの距離の大きさが指定されているとき
                if (IsStringDistance(leftFirstCell
                                     .Descendants(AHPDFXMLNamespace("run"))
                                     .Where(x => double.Parse(x.Attribute(AHPDFXMLNamespace("b")).Value) <= double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("t")).Value)
                                                                                                                + GetNewLineStandardVerticalSize(leftFirstCell)), conf.PriceTableDetailDistanceX_CodeToRemarks) == true)
                {
                    // IsStringDistance is given the runs whose bottom lies within one standard
                    // line height of the cell top, plus PriceTableDetailDistanceX_CodeToRemarks.
                    // When it holds, text above the code-to-name offset is split at the cell's
                    // left edge plus PriceTableDetailWidth_Code. The left part becomes raw文字列_d
                    // and the right part raw文字列_e.
                    raw文字列_d = PrivizoFormating.ReplacePrivizoFormatStringEx(
                                        GetAbsoluteCoordinatesRun_targetXMLs(
                                            leftFirstCell.Descendants(AHPDFXMLNamespace("run")),
                                            null,
                                            null,
                                            double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("l")).Value) + conf.PriceTableDetailWidth_Code,
                                            double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("t")).Value) + conf.PriceTableDetailBoundaryPositionY_CodeToDetailName)
                    );

                    raw文字列_e = PrivizoFormating.ReplacePrivizoFormatStringEx(
                                        GetAbsoluteCoordinatesRun_targetXMLs(leftFirstCell.Descendants(AHPDFXMLNamespace("run")),
                                            double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("l")).Value) + conf.PriceTableDetailWidth_Code,
                                            null,
                                            null,
                                            double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("t")).Value) + conf.PriceTableDetailBoundaryPositionY_CodeToDetailName)
                    );
                }
                else
                {
                    // Otherwise the whole band above the code-to-name offset becomes raw文字列_d, and
                    // raw文字列_e stays empty.
                    raw文字列_d = PrivizoFormating.ReplacePrivizoFormatStringEx(
                                        GetAbsoluteCoordinatesRun_targetXMLs(leftFirstCell.Descendants(AHPDFXMLNamespace("run")),
                                            null,
                                            null,
                                            null,
                                            double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("t")).Value) + conf.PriceTableDetailBoundaryPositionY_CodeToDetailName)
                    );
                }

                // 単価表 名称・規格
                string raw文字列_f = PrivizoFormating.ReplacePrivizoFormatString(GetAbsoluteCoordinatesRun_targetXMLs(leftFirstCell.Descendants(AHPDFXMLNamespace("run")),
                    null,
                    double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("t")).Value) + conf.PriceTableDetailBoundaryPositionY_CodeToDetailName,
                    null,
                    double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("t")).Value) + conf.PriceTableDetailBoundaryPositionY_DetailNameToDetailStandard));

                // raw文字列_f is the band between the code-to-name and name-to-standard offsets below
                // the cell top, and raw文字列_g is everything below the latter. Both use
                // ReplacePrivizoFormatString, while the other fields use the Ex variant.
                string raw文字列_g = PrivizoFormating.ReplacePrivizoFormatString(GetAbsoluteCoordinatesRun_targetXMLs(leftFirstCell.Descendants(AHPDFXMLNamespace("run")),
                    null,
                    double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("t")).Value) + conf.PriceTableDetailBoundaryPositionY_DetailNameToDetailStandard,
                    null,
                    null));

                // 単価表 単位計上区分
                string raw文字列_h = PrivizoFormating.ReplacePrivizoFormatStringEx(GetRowOrCellRun(RightCellMove(leftFirstCell, gridXElement)));

                // 単価表 次の行の左端セル
                XElement nextRowsLeftCell = GetNextRowsLeftCell(leftFirstCell, gridXElement);

                // 次の行が無い場合には、読込を終了する
                if (nextRowsLeftCell == null)
                {
                    // raw文字列_h, read above, comes from the cell right of this row. A row without a
                    // following row is dropped and the loop ends, because the unit cell and
                    // several box bottoms are taken from that next row.
                    break;
                }

                // 単価表 単位の情報
                XElement unitInfoElement = RightCellMove(nextRowsLeftCell, gridXElement);
                // raw文字列_i is the text of the cell to the right of the next row's left cell.
                string raw文字列_i = PrivizoFormating.ReplacePrivizoFormatStringEx(GetRowOrCellRun(unitInfoElement));

                // 単価表 左端から２つ右のセル
                XElement unitNameElement = ManyTimesRightCellMove(leftFirstCell, gridXElement, 2);
                // unitNameElement is two cells right of this row's left cell. raw文字列_j is the page
                // text inside its box, not just the runs nested in the cell.
                string raw文字列_j = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLNamespace("run")),
                    double.Parse(unitNameElement.Attribute(AHPDFXMLNamespace("l")).Value),
                    double.Parse(unitNameElement.Attribute(AHPDFXMLNamespace("t")).Value),
                    double.Parse(unitNameElement.Attribute(AHPDFXMLNamespace("r")).Value),
                    double.Parse(unitNameElement.Attribute(AHPDFXMLNamespace("b")).Value)));

                // raw文字列_k covers the space from that cell's bottom down to the bottom of the next
                // row's unit cell, which is the lower half of the row pair.
                string raw文字列_k = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLNamespace("run")),
                    double.Parse(unitNameElement.Attribute(AHPDFXMLNamespace("l")).Value),
                    double.Parse(unitNameElement.Attribute(AHPDFXMLNamespace("b")).Value),
                    double.Parse(unitNameElement.Attribute(AHPDFXMLNamespace("r")).Value),
                    double.Parse(unitInfoElement.Attribute(AHPDFXMLNamespace("b")).Value)));

                // 単価表 ヘッダー群（上段と下段）
                XElement firstHeaderElement = RightCellMove(unitNameElement, gridXElement);
                // Upper and lower texts of the first header column: the cell itself and the cell
                // below it.
                string raw文字列_l = PrivizoFormating.ReplacePrivizoFormatStringEx(GetRowOrCellRun(firstHeaderElement));
                string raw文字列_m = PrivizoFormating.ReplacePrivizoFormatStringEx(GetRowOrCellRun(BottomCellMove(firstHeaderElement, gridXElement)));

                // The second header column is read the same way, one cell further right.
                XElement secondHeaderElement = RightCellMove(firstHeaderElement, gridXElement);
                string raw文字列_n = PrivizoFormating.ReplacePrivizoFormatStringEx(GetRowOrCellRun(secondHeaderElement));
                string raw文字列_o = PrivizoFormating.ReplacePrivizoFormatStringEx(GetRowOrCellRun(BottomCellMove(secondHeaderElement, gridXElement)));

                // 単価表 単位表示名（の単位）
                XElement firstLine = RightCellMove(secondHeaderElement, gridXElement);
                // The standard line height of firstLine serves as the band pitch for the three
                // reads below.
                int lineHeight = GetNewLineStandardVerticalSize(firstLine);
                // The first band is split at firstLine's left edge plus
                // PriceTableDetailBoundaryPositionX_FirstLineSummaryWidth. With a left edge of 300
                // and a width of 40, text from 300 to 340 is raw文字列_p and text from 340 to the
                // cell's right edge is raw文字列_q. The band one to two line heights below the top
                // becomes raw文字列_r.
                string raw文字列_p = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLNamespace("run")),
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("l")).Value),
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("t")).Value),
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("l")).Value) + conf.PriceTableDetailBoundaryPositionX_FirstLineSummaryWidth,
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("t")).Value) + lineHeight));

                // 単価表 単位表示単価
                string raw文字列_q = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLNamespace("run")),
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("l")).Value) + conf.PriceTableDetailBoundaryPositionX_FirstLineSummaryWidth,
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("t")).Value),
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("r")).Value),
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("t")).Value) + lineHeight));

                // 単価表 単位表示名（２行目）
                string raw文字列_r = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLNamespace("run")),
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("l")).Value),
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("t")).Value) + lineHeight,
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("r")).Value),
                    double.Parse(firstLine.Attribute(AHPDFXMLNamespace("t")).Value) + lineHeight * 2));

                // 上記の単位以外の、単価表 単位情報
                List<string> raw文字列_s = GetCellRun_AreaSplit(firstLine, 1).ToList();
                // List.Remove drops only the first equal string and does nothing when the string
                // is absent. A value that appears twice in the area leaves one copy in raw文字列_s.
                raw文字列_s.Remove(raw文字列_p);
                raw文字列_s.Remove(raw文字列_q);
                raw文字列_s.Remove(raw文字列_r);

                // 単価表 グリッド右側の文字列
                string raw文字列_t = PrivizoFormating.ReplacePrivizoFormatStringEx(GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLNamespace("run")),
                    double.Parse(gridXElement.Attribute(AHPDFXMLNamespace("r")).Value),
                    double.Parse(leftFirstCell.Attribute(AHPDFXMLNamespace("t")).Value),
                    null,
                    double.Parse(nextRowsLeftCell.Attribute(AHPDFXMLNamespace("b")).Value)));

                // raw文字列_t is the page text right of the grid, from this row's top to the next
                // row's bottom. The argument order differs from the local names: raw文字列_e is
                // passed after raw文字列_g.
                returnPriceTableDetailEntities.Add(new LorrimexKendoPriceTableDetailEntity(
                    detailCount_p, page_p, raw文字列_d, raw文字列_f, raw文字列_g, raw文字列_e, raw文字列_h, raw文字列_i, raw文字列_j, raw文字列_k,
                    raw文字列_l, raw文字列_m, raw文字列_n, raw文字列_o, raw文字列_p, raw文字列_q, raw文字列_r, raw文字列_s, raw文字列_t));
            }
            // The list is empty when the grid has no bound-first left-edge cells or only one drawn
            // row.
            return returnPriceTableDetailEntities;
        }

        /// <summary>
        /// 条件コンテンツ取得
        /// </summary>
        /// <param name="titleXElement">単価表見出しのXElement（titleXElementとgridXElementはどちらかがnullでない必要がある）</param>
        /// <param name="gridXElement">グリッド部分のXElement（titleXElementとgridXElementはどちらかがnullでない必要がある）</param>
        /// <param name="pageXElement">グリッド部分を含んでいるPage部分のXElement</param>
        /// <param name="conf">コンフィグデータ</param>
        /// <param name="conditionLineXElement">※　titleXElementも、gridXElementの情報が無く、条件の情報のみがある場合</param>
        /// <returns>単価表条件データの配列</returns>
        private List<LorrimexKendoPriceTableConditionEntity> GetConditionContentsEntity(XElement titleXElement, XElement gridXElement, XElement pageXElement, LorrimexKendoReaderConf conf, XElement conditionLineXElement = null)
        {
            // Selects the condition lines from the first case that applies: the last left cell of
            // an explanation grid, the lines under the grid, the lines under the title, or the
            // single conditionLineXElement. Each line is then cut into code, name, input value and
            // condition value. Every line examined is added to UsedConditionLine, including
            // skipped ones.
            List<LorrimexKendoPriceTableConditionEntity> returnPriceTableConditionEntites = new List<LorrimexKendoPriceTableConditionEntity>();

            //
            // 見出しの下にGridがあるかどうかの判定
            //
            bool isPoint = false;

            // 今処理しているグリッドが、入力ポイント説明とかそういうGridの場合には、該当ページの条件を拾わない
            IEnumerable<XElement> leftFirstCells = new List<XElement>();
            if (gridXElement != null)
            {
                // Uses the same explanation-grid test as GetDocuments: the last bound-first
                // left-edge cell whose first line reaches past its right edge.
                leftFirstCells = gridXElement.Descendants(AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLNamespace("l")).Value
                                                                                                                && n.Attribute(AHPDFXMLNamespace("bound-first"))?.Value == "true");

                if (leftFirstCells.LastOrDefault() != null)
                {
                    XElement line_p = leftFirstCells.LastOrDefault().DescendantsAndSelf(AHPDFXMLNamespace("line")).FirstOrDefault();
                    if (line_p != null && double.Parse(line_p.Attribute(AHPDFXMLNamespace("r")).Value) > double.Parse(leftFirstCells.LastOrDefault().Attribute(AHPDFXMLNamespace("r")).Value))
                    {
                        isPoint = true;
                    }
                }
            }

            //
            // 条件の線のIEnumerable取得
            //
            bool poleFlag = false;
            IEnumerable<XElement> 条件線_p = null;
            if (isPoint == true)
            {
                // For an explanation grid, the condition lines come from inside its last left cell
                // rather than from below the grid.
                条件線_p = leftFirstCells.LastOrDefault().DescendantsAndSelf(AHPDFXMLNamespace("line")).ToList();
            }
            else if (gridXElement != null)
            {
                条件線_p = LorrimexKendoReaderUtility.GetLineUnderXElement(gridXElement, pageXElement);
            }
            else if (titleXElement != null && gridXElement == null)
            {
                // Reached only when there is no grid, which is the grid-less heading case in
                // GetDocuments.
                条件線_p = LorrimexKendoReaderUtility.GetLineUnderXElement(titleXElement, pageXElement);
            }
            else
            {
                // 一件もヒットしなかった場合に、他にない場合には、そのまま返却して終わり
                poleFlag = true;

                // poleFlag marks the case with neither title nor grid, and its results are also
                // stored in FloatedConditions.
                if (conditionLineXElement != null)
                {
                    条件線_p = new List<XElement>() { conditionLineXElement };
                }
                else
                {
                    // With nothing to read, an empty list is returned and nothing is recorded.
                    return returnPriceTableConditionEntites;
                }
            }

            foreach (XElement lineElement in 条件線_p)
            {
                // Each entity takes its page from its own line, not from pageXElement.
                int page_p = GetXElementPage(lineElement);
                // The code band runs from the unbounded left side up to 14 units past the line's
                // left edge. The name band runs from there to
                // PriceTableConditionBoundaryPositionX_ConditionNameToInputValue. Both use the
                // line's own top and bottom and search all runs on the page.
                string raw文字列_p = PrivizoFormating.ReplacePrivizoFormatStringEx(
                                            GetAbsoluteCoordinatesRun_targetXMLs(
                                                pageXElement.Descendants(AHPDFXMLNamespace("run")),
                                                null,
                                                double.Parse(lineElement.Attribute(AHPDFXMLNamespace("t")).Value),
                                                double.Parse(lineElement.Attribute(AHPDFXMLNamespace("l")).Value) + 14,
                                                double.Parse(lineElement.Attribute(AHPDFXMLNamespace("b")).Value)
                    ));
                string raw文字列_s = PrivizoFormating.ReplacePrivizoFormatStringEx(
                                            GetAbsoluteCoordinatesRun_targetXMLs(
                                                pageXElement.Descendants(AHPDFXMLNamespace("run")),
                                                double.Parse(lineElement.Attribute(AHPDFXMLNamespace("l")).Value) + 14,
                                                double.Parse(lineElement.Attribute(AHPDFXMLNamespace("t")).Value),
                                                conf.PriceTableConditionBoundaryPositionX_ConditionNameToInputValue,
                                                double.Parse(lineElement.Attribute(AHPDFXMLNamespace("b")).Value)
                    ));

                // 条件コードが取れていない条件行、または見出し行（条件名称）の場合はスキップする。
                if (String.IsNullOrEmpty(raw文字列_p) || raw文字列_s.Equals("条件名称"))
                {
                    // Skipped lines are still recorded, so the J-code pass in GetDocuments does
                    // not later read a header or code-less line as a floating condition.
                    UsedConditionLine.Add(lineElement);
                    continue;
                }

                // raw文字列_c is the band between the name/input and input/value boundaries, and
                // raw文字列_d is everything to the right of the second boundary. raw文字列_d uses the
                // non-Ex formatter.
                string raw文字列_c = PrivizoFormating.ReplacePrivizoFormatStringEx(
                                            GetAbsoluteCoordinatesRun_targetXMLs(
                                                pageXElement.Descendants(AHPDFXMLNamespace("run")),
                                                conf.PriceTableConditionBoundaryPositionX_ConditionNameToInputValue,
                                                double.Parse(lineElement.Attribute(AHPDFXMLNamespace("t")).Value),
                                                conf.PriceTableConditionBoundaryPositionX_InputValueToConditionValue,
                                                double.Parse(lineElement.Attribute(AHPDFXMLNamespace("b")).Value)
                    ));
                string raw文字列_d = PrivizoFormating.ReplacePrivizoFormatString(
                                            GetAbsoluteCoordinatesRun_targetXMLs(
                                                pageXElement.Descendants(AHPDFXMLNamespace("run")),
                                                conf.PriceTableConditionBoundaryPositionX_InputValueToConditionValue,
                                                double.Parse(lineElement.Attribute(AHPDFXMLNamespace("t")).Value),
                                                null,
                                                double.Parse(lineElement.Attribute(AHPDFXMLNamespace("b")).Value)
                    ));

                returnPriceTableConditionEntites.Add(new LorrimexKendoPriceTableConditionEntity(page_p, raw文字列_p, raw文字列_s, raw文字列_c, raw文字列_d));

                // 一度読み込んだ条件線に関して、記録する（見出し直下じゃない位置にある線として、別の所で読み込むと同じ条件を重複して読んでしまう。
                UsedConditionLine.Add(lineElement);
            }

            //
            // poleFlagがTrueの場合、見出しやグリッドに紐つかない条件として記録する
            //
            if (poleFlag == true)
            {
                // Only non-empty results are stored, one inner list per call, so FloatedConditions
                // never holds an empty group.
                if (returnPriceTableConditionEntites.Any())
                {
                    FloatedConditions.Add(returnPriceTableConditionEntites);
                }
            }

            // In the floating case, this same list object is also held in FloatedConditions, so
            // any later change to it shows in both places.
            return returnPriceTableConditionEntites;
        }
    }
}
