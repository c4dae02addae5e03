/*
 * Extracts construction package summaries from unit price table pages in PDF-derived XML, where
 * every element carries its page number and its left, top, right and bottom coordinates in
 * attributes. GetDocuments walks each price table title header, finds the grid directly below it,
 * and reads the title fields from fixed horizontal boundaries in the configuration. It then hands
 * the grid to GetGridContentsEntity for detail rows and to GetConditionContentsEntity for
 * condition lines. A flag carried between headers decides whether a title without a grid adds its
 * conditions to the previous document or is dropped. A second pass then collects grids that no
 * header claimed.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
    /// <summary>
    /// Holds no state between calls; all working lists are local to GetDocuments, so one instance
    /// can be reused across documents.
    /// </summary>
    internal class LorrimexKendoPriceTableConstructionPackageReader
    {
        /// <summary>
        /// 単価表の工事工種集計の情報を取得します。
        /// </summary>
        /// <param name="pageXElements">全ページ分の情報を持つXElement</param>
        /// <param name="conf">読み取り設定情報</param>
        /// <returns></returns>
        internal LorrimexKendoPriceTableConstructionPackageDocumentEntity[] GetDocuments(IEnumerable<XElement> pageXElements, LorrimexKendoReaderConf conf)
        {
            // A null or empty page sequence returns null, while pages with no usable tables return
            // an empty array, so callers must handle both.
            if (pageXElements == null || pageXElements.Count() < 1)
            {
                return null;
            }

            List<LorrimexKendoPriceTableConstructionPackageDocumentEntity> returnList = new List<LorrimexKendoPriceTableConstructionPackageDocumentEntity>();

            // Every grid matched to a title header is recorded here, including grids later skipped
            // for containing 東京単価, so the second pass never reprocesses them; matching is by
            // element reference.
            List<XElement> usedGridList = new List<XElement>();
            // Incremented for every title header, including headers that are skipped, so the
            // numbers stored in the title entities can have gaps.
            int priceTableDocumentNumber = 0;
            // True only right after a titled document has been added. It lets a following
            // grid-less header add its conditions to returnList.Last(), which is then guaranteed
            // to exist.
            bool findFlag = false;
            foreach (XElement priceTableTitleHeader_p in LorrimexKendoReaderUtility.GetPagesPriceTableTitleHeaders_p(pageXElements))
            {
                priceTableDocumentNumber++;

                // The first line under the header supplies the name fields; First() throws if the
                // header contains no line element.
                XElement nameX = priceTableTitleHeader_p.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("line")).First();

                int page = AHPDFXMLReaderCore.GetXElementPage(priceTableTitleHeader_p);
                // Picks the first table on the same page whose top lies below the header top and
                // within the configured gap from the header bottom. Example: header t=100, b=120,
                // gap 15; a table at t=130 qualifies (130-120=10), a table at t=140 does not, and
                // a table at t=90 is ignored.
                XElement gridXElement = pageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"))
                                                     .Where(n =>
                                                     {
                                                         if (AHPDFXMLReaderCore.GetXElementPage(n) == page)
                                                         {
                                                             if (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) > double.Parse(priceTableTitleHeader_p.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value))
                                                             {
                                                                 if (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) - double.Parse(priceTableTitleHeader_p.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) < conf.PriceTableAreaDistanceY_TitleAreaToNextArea)
                                                                 {
                                                                     return true;
                                                                 }
                                                             }
                                                         }
                                                         return false;
                                                     })
                                                     .FirstOrDefault();

                // The whole page element is the search area for the coordinate-based run lookups
                // below; First() throws if no page carries this page number.
                XElement datasource = pageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("page"))
                                                   .Where(n => AHPDFXMLReaderCore.GetXElementPage(n) == page)
                                                   .First();
                // For a matched grid, the text of the cell to the right of the grid's leftmost
                // cell is tested, and a grid whose text contains 東京単価 is skipped along with its
                // title.
                if (gridXElement != null)
                {
                    usedGridList.Add(gridXElement);
                    if (!PrivizoFormating.ReplacePrivizoFormatStringEx(
                                                                   AHPDFXMLReaderGridCore.GetRowOrCellRun(
                                                                    AHPDFXMLReaderGridCore.RightCellMove(
                                                                      gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                                                                  .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)
                                                                                  .First()
                                                                      , gridXElement)))
                                                   .Contains("東京単価"))
                    {
                        // Clearing the flag stops a grid-less header that follows from merging its
                        // conditions into the document before the skipped one.
                        findFlag = false;
                        continue;
                    }
                }
                else if (!findFlag)
                {
                    // A grid-less header that has no accepted titled document before it is dropped
                    // entirely.
                    continue;
                }
                else
                {
                    // テーブル構造を持たない集計表は直前の単価表タイトルの集計表データに含める。
                    returnList.Last().ConditionContentsElements.AddRange(GetConditionContentsEntity(priceTableTitleHeader_p, null, datasource, conf));
                    continue;
                }

                // The title number code is cut off at a fixed width from the line's left edge.
                // Example: l=40 and a width of 30 put name1 left of x=70, name2 from 70 up to the
                // category/correction boundary, and name3 and name4 between the later configured
                // boundaries.
                double nameLineX = double.Parse(nameX.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) + conf.PriceTableTitleWidth_TitleNumberCode;
                string name1 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(nameX.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), right: nameLineX));
                string name2 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(nameX.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), left: nameLineX, right: conf.PriceTableTitleBoundaryPositionX_CategoryToCorrection));
                string name3 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(nameX.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), left: conf.PriceTableTitleBoundaryPositionX_CategoryToCorrection, right: conf.PriceTableTitleBoundaryPositionX_CorrectionToSanteisu));
                string name4 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(nameX.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), left: conf.PriceTableTitleBoundaryPositionX_CorrectionToSanteisu, right: conf.PriceTableTitleBoundaryPositionX_SanteisuEndPoint));
                // The line after the title line supplies the three model fields, split at the
                // code/name and name/year-version boundaries.
                XElement model_p = AHPDFXMLReaderCore.GetNextLine(nameX, datasource);
                string model1 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(model_p.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), right: conf.PriceTableTitleBoundaryPositionX_CodeToName));
                // model2 is read from all runs under the header's parent within a vertical band
                // around the next line's top, not only from that line. This lets a name that
                // extends above or below the line still be captured, bounded horizontally by the
                // code/name and name/year-version positions.
                string model2 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(priceTableTitleHeader_p.Parent.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), left: conf.PriceTableTitleBoundaryPositionX_CodeToName,
                                                                                                                                                                                                                  top: double.Parse(model_p.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) - conf.PriceTableTitleDistanceY_NameTopToLineTop,
                                                                                                                                                                                                                  right: conf.PriceTableTitleBoundaryPositionX_NameToApplicableYearVersion,
                                                                                                                                                                                                                  bottom: double.Parse(model_p.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.PriceTableTitleDistanceY_LineBottomToNameBottom));
                string model3 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(model_p.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), left: conf.PriceTableTitleBoundaryPositionX_NameToApplicableYearVersion));

                // The document number and page are carried into the title entity, and the last
                // constructor argument is passed as null here.
                LorrimexKendoPriceTableTitleEntity priceEntity = new LorrimexKendoPriceTableTitleEntity(priceTableDocumentNumber,
                                                                                                        page,
                                                                                                        name1,
                                                                                                        name2,
                                                                                                        name3,
                                                                                                        name4,
                                                                                                        model1,
                                                                                                        model2,
                                                                                                        model3,
                                                                                                        null
                                                                                                        );

                // At this point gridXElement is never null, because grid-less headers have already
                // continued or been merged above.
                List<LorrimexKendoPriceTableConstructionPackageDetailEntity> grid = GetGridContentsEntity(gridXElement, datasource, conf);

                // Passing both the title and the grid makes the condition lookup start under the
                // grid, unless the grid's last row is itself a condition block.
                List<LorrimexKendoPriceTableConditionEntity> condition = GetConditionContentsEntity(priceTableTitleHeader_p, gridXElement, datasource, conf);

                returnList.Add(new LorrimexKendoPriceTableConstructionPackageDocumentEntity(priceEntity, grid, condition));
                // Set only after the add, so the merge branch above can rely on returnList.Last().
                findFlag = true;
            }

            // 単価表タイトルヘッダが見つからない集計表データの対応
            foreach (XElement notCompatibleTable in pageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Where(x => !usedGridList.Any(y => y == x)))
            {
                // Tables not claimed by any header are kept only when that same
                // right-of-first-cell text contains 東京単価, which is the reverse of the test in the
                // first loop.
                if (PrivizoFormating.ReplacePrivizoFormatStringEx(
                                                                   AHPDFXMLReaderGridCore.GetRowOrCellRun(
                                                                    AHPDFXMLReaderGridCore.RightCellMove(
                                                                      notCompatibleTable.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                                                                        .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == notCompatibleTable.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)
                                                                                        .First()
                                                                      , notCompatibleTable)))
                                                           .Contains("東京単価"))
                {
                    // The page comes from the table itself, since no title header exists to supply
                    // it.
                    int page = AHPDFXMLReaderCore.GetXElementPage(notCompatibleTable);
                    XElement datasource = pageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("page"))
                                                       .Where(n => AHPDFXMLReaderCore.GetXElementPage(n) == page)
                                                       .First();
                    List<LorrimexKendoPriceTableConstructionPackageDetailEntity> grid = GetGridContentsEntity(notCompatibleTable, datasource, conf);

                    List<LorrimexKendoPriceTableConditionEntity> condition = GetConditionContentsEntity(null, notCompatibleTable, datasource, conf);

                    // A null title marks a document built without a title header; its conditions
                    // are read from below the grid or from its last row.
                    returnList.Add(new LorrimexKendoPriceTableConstructionPackageDocumentEntity(null, grid, condition));
                }
            }

            // The list is copied to an array, so later changes to returnList are not seen by the
            // caller.
            return returnList.ToArray();
        }

        /// <summary>
        /// Builds one detail entity per numbered row of a grid. It reads the row's left cell and
        /// then walks right and down through neighbouring cells with the grid navigation helpers,
        /// so it depends on a fixed column layout.
        /// </summary>
        private List<LorrimexKendoPriceTableConstructionPackageDetailEntity> GetGridContentsEntity(XElement gridXElement, XElement pageXElement, LorrimexKendoReaderConf conf)
        {
            List<LorrimexKendoPriceTableConstructionPackageDetailEntity> returnList = new List<LorrimexKendoPriceTableConstructionPackageDetailEntity>();

            int page = AHPDFXMLReaderCore.GetXElementPage(gridXElement);
            // Row candidates are the cells flush with the grid's left edge that carry
            // bound-first="true", which marks the first cell of a row group.
            IEnumerable<XElement> lowestRows = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                                           .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
                                                                       n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true");

            int queueNumber = 0;
            foreach (XElement lowestRow in lowestRows)
            {
                XElement column1 = lowestRow.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("line"))
                                           .FirstOrDefault();

                if (column1 != null)
                {
                    // A row whose first text line reaches past the right edge of its cell is not a
                    // detail row and is skipped. GetConditionContentsEntity applies the same test
                    // to the last row to find a condition block inside the grid.
                    if (double.Parse(column1.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) > double.Parse(lowestRow.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value))
                    {
                        continue;
                    }
                }

                // Numbering counts only accepted rows, so numbers stay consecutive. Example: if
                // the second of three candidate rows is skipped, the others get 1 and 2.
                queueNumber++;
                int listNumber = queueNumber;
                // The left cell is split vertically at its b attribute plus a configured offset.
                // Runs bounded by that value form elementCode and runs below it form detail1, with
                // elementCode using the non-Ex formatting call.
                string elementCode = PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(lowestRow.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")),
                                                                                                                                                bottom: double.Parse(lowestRow.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) + conf.PriceTableTitleDistanceY_StandardToCellBottom));
                string detail1 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(lowestRow.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")),
                                                                                                                                             top: double.Parse(lowestRow.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) + conf.PriceTableTitleDistanceY_StandardToCellBottom));
                // detail2 is the cell right of the row's left cell, and detail3 is the cell right
                // of the left cell of the next row.
                string detail2 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.RightCellMove(lowestRow, gridXElement)));
                string detail3 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.RightCellMove(AHPDFXMLReaderGridCore.GetNextRowsLeftCell(lowestRow, gridXElement), gridXElement)));

                // Two moves to the right from the left cell reach the column read as detail4;
                // every following field is reached relative to this cell.
                XElement column = AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(lowestRow, gridXElement, 2);

                string detail4 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(column));
                XElement nextCell = AHPDFXMLReaderGridCore.RightCellMove(column, gridXElement);
                // Each of the next two columns yields a pair of values: the cell itself and the
                // cell directly below it (detail5/detail6, then detail7/detail8).
                string detail5 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(nextCell));
                string detail6 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.BottomCellMove(nextCell, gridXElement)));

                // The third cell to the right is split by text line height rather than by grid
                // cells.
                nextCell = AHPDFXMLReaderGridCore.RightCellMove(nextCell, gridXElement);
                string detail7 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(nextCell));
                string detail8 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.BottomCellMove(nextCell, gridXElement)));

                nextCell = AHPDFXMLReaderGridCore.RightCellMove(nextCell, gridXElement);

                // detail9 and detail10 are the first and second line-height bands of that cell,
                // read from all page runs. Example: t=100 and a line size of 12 give bands 100–112
                // and 112–124.
                int newLineVerticalSize = AHPDFXMLReaderCore.GetNewLineStandardVerticalSize(nextCell);
                string detail9 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")),
                                                                                                                                                  left: double.Parse(nextCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value),
                                                                                                                                                  top: double.Parse(nextCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value),
                                                                                                                                                  right: double.Parse(nextCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value),
                                                                                                                                                  bottom: double.Parse(nextCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + newLineVerticalSize));
                string detail10 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")),
                                                                                                                                                   left: double.Parse(nextCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value),
                                                                                                                                                   top: double.Parse(nextCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + newLineVerticalSize,
                                                                                                                                                   right: double.Parse(nextCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value),
                                                                                                                                                   bottom: double.Parse(nextCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + newLineVerticalSize * 2));

                // The cell's remaining area-split texts become the extra list. List.Remove drops
                // only the first entry equal to detail9 or detail10 and does nothing when neither
                // matches, so repeated or reformatted text can remain.
                List<string> cells = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(nextCell, 1).ToList();
                cells.Remove(detail9);
                cells.Remove(detail10);

                returnList.Add(new LorrimexKendoPriceTableConstructionPackageDetailEntity(listNumber,
                                                           page,
                                                           elementCode,
                                                           detail1,
                                                           detail2,
                                                           detail3,
                                                           detail4,
                                                           detail5,
                                                           detail6,
                                                           detail7,
                                                           detail8,
                                                           detail9,
                                                           detail10,
                                                           cells)
                                                           );
            }

            return returnList;
        }

        /// <summary>
        /// Returns the condition rows belonging to a table. It picks where the lines come from by
        /// whether a title and a grid were given, and whether the grid's last row spills past its
        /// cell. Each line is split into number, name, input value and condition text by x
        /// position.
        /// </summary>
        private List<LorrimexKendoPriceTableConditionEntity> GetConditionContentsEntity(
            XElement titleXElement, 
            XElement gridXElement, 
            XElement pageXElement, 
            LorrimexKendoReaderConf conf
            )
        {
            List<LorrimexKendoPriceTableConditionEntity> returnList = new List<LorrimexKendoPriceTableConditionEntity>();

            // 単価表が存在するかの確認
            bool existsPriceTable = false;
            // Starts as an empty list so the later LastOrDefault call is valid when no grid is
            // given. When a grid is given, the query below is re-run on each enumeration.
            IEnumerable<XElement> cells = new List<XElement>();

            if (gridXElement != null)
            {
                cells = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
                                                n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true");

                // Only the grid's last left-edge row is checked for a condition block, using the
                // same spill test that GetGridContentsEntity uses to skip rows.
                if (cells.LastOrDefault() != null)
                {
                    XElement column = cells.LastOrDefault()
                                           .DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("line"))
                                           .FirstOrDefault();
                    if (column != null)
                    {
                        // A first line wider than its cell marks the row as a condition block
                        // rather than a detail row.
                        if (double.Parse(column.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) > double.Parse(cells.LastOrDefault().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value))
                        {
                            existsPriceTable = true;
                        }
                    }
                }


            }

            IEnumerable<XElement> lines = null;

            // Source priority: the lines inside the spilling last row, then lines under the grid
            // when one exists, and otherwise lines under the title header. The title-only case
            // serves grid-less headers merged into the previous document.
            if (existsPriceTable)
            {
                lines = cells.LastOrDefault().DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("line")).ToList();
            }
            else if (titleXElement != null && gridXElement != null)
            {
                lines = LorrimexKendoReaderUtility.GetLineUnderXElement(gridXElement, pageXElement);
            }
            else if (titleXElement != null && gridXElement == null)
            {
                lines = LorrimexKendoReaderUtility.GetLineUnderXElement(titleXElement, pageXElement);
            }
            else if (titleXElement == null && gridXElement != null)
            {
                lines = LorrimexKendoReaderUtility.GetLineUnderXElement(gridXElement, pageXElement);
            }
            else
            {
                // With neither title nor grid there is nothing to anchor a search, so an empty
                // list is returned rather than null.
                return returnList;
            }

            // Each line is used only for its vertical band; the text itself is gathered from all
            // runs on the page inside that band, so runs from neighbouring elements at the same
            // height are included.
            foreach (XElement line in lines)
            {
                int page = AHPDFXMLReaderCore.GetXElementPage(line);

                // The condition number is the text left of a fixed 14-unit offset from the line's
                // left edge, and the condition name starts at that same offset.
                string conditionNo = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")),
                                                                                                                                           top: double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value),
                                                                                                                                           right: double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) + 14d,
                                                                                                                                           bottom: double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value)));
                string conditionName = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")),
                                                                                                                                           left: double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) + 14d,
                                                                                                                                           top: double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value),
                                                                                                                                           right: conf.PriceTableConditionBoundaryPositionX_ConditionNameToInputValue,
                                                                                                                                           bottom: double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value)));
                // Lines whose name text is exactly 条件名称 are not stored, so that text never appears
                // as a condition entry.
                if (!conditionName.Equals("条件名称"))
                {
                    // The input value lies between the two configured condition boundaries.
                    string costOperations = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")),
                                                                                                                                                                  left: conf.PriceTableConditionBoundaryPositionX_ConditionNameToInputValue,
                                                                                                                                                                  top: double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value),
                                                                                                                                                                  right: conf.PriceTableConditionBoundaryPositionX_InputValueToConditionValue,
                                                                                                                                                                  bottom: double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value)));
                    // The condition text has no right bound, so it takes everything from the
                    // input/condition boundary to the end of the band, and it uses the non-Ex
                    // formatting call like elementCode.
                    string conditions = PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")),
                                                                                                                                                    left: conf.PriceTableConditionBoundaryPositionX_InputValueToConditionValue,
                                                                                                                                                    top: double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value),
                                                                                                                                                    bottom: double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value)));
                    // The page is taken from each line, so condition entries from a grid's last
                    // row keep that row's page.
                    returnList.Add(new LorrimexKendoPriceTableConditionEntity(page, conditionNo, conditionName, costOperations, conditions));
                }
            }

            return returnList;
        }
    }
}
