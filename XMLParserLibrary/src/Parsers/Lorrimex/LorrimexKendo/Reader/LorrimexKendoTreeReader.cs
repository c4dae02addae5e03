/*
 * Turns the tree tables of the given pages into ordered row entities. Every table's first-column
 * cells feed one shared level model. Each table is then walked row by row: the row title is read,
 * neighbouring cells are reached by right and down moves, and their text is normalized. Each row
 * gets a line number on its page and a running line number across pages. The rows are returned
 * sorted by that running number.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using Privizo.Common.Format;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;
using System.Linq;
using System;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
    class LorrimexKendoTreeReader
    {
        /// <summary>
        /// Returns null, not an empty array, when no pages are given, so callers must check for
        /// null; otherwise it returns one entity per non-blank first-column cell.
        /// </summary>
        internal LorrimexKendoTreeDocumentEntity[] GetDocuments(IEnumerable<XElement> pageXElements, LorrimexKendoReaderConf conf)
        {
            if (pageXElements == null || pageXElements.Count() < 1)
            {
                return null;
            }

            var treeDocumentEntities = new List<LorrimexKendoTreeDocumentEntity>();

            // Tables from all pages are gathered at once, so the level model below sees every
            // first-column cell before any row's level is asked for.
            IEnumerable<XElement> gridXElements = pageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));
            // A first-column cell is one whose l attribute equals its table's l attribute and that
            // is marked bound-first. The same filter is repeated per table below, so the level
            // model and the row walk see the same cells.
            var levelInformation = new LevelInformation(
                gridXElements.SelectMany(x => x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true")),
                0.50);

            int totalLineNumberOffset = 0;
            foreach (XElement gridXElement in gridXElements)
            {
                var headerCells = gridXElement
                    .Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                    && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true");

                int gridXElementPage = AHPDFXMLReaderCore.GetXElementPage(gridXElement);

                // Counts every first-column cell, including blank ones skipped below, so blank
                // rows still use up a line number.
                int pageLineNumberTemp = 0;
                foreach (var headerCell in headerCells)
                {
                    pageLineNumberTemp++;

                    var realCellXElement
                        = AHPDFXMLReaderGridCore.VerticalCombiningCell(headerCell, gridXElement);
                    string headerString
                        = string.Concat(AHPDFXMLReaderGridCore.GetRowOrCellLeadingWhitespaceExceptXElements(realCellXElement)
                        .Select(n => n.Value)); //NOTE\nとか入っちゃうので
                    if (string.IsNullOrEmpty(headerString))
                    {
                        continue;
                    }

                    // Running number = first-column cell count of all earlier tables + position
                    // in this table. For example, earlier tables with 20 and 15 cells and the 4th
                    // cell give 20+15+4 = 39.
                    var unprocessedTotalLineNumber =
                    totalLineNumberOffset + pageLineNumberTemp;
                    var pageLineNumber = pageLineNumberTemp;
                    var level = levelInformation.GetLevel(headerCell);

                    // The code cell is the right neighbour of the title cell, and the frame cell
                    // sits directly below that code cell. The four further values come from cells
                    // reached by right moves from these two, the last one three cells over.
                    var documentNumberXElement = AHPDFXMLReaderGridCore.RightCellMove(realCellXElement, gridXElement);
                    var frameNumberXElement = AHPDFXMLReaderGridCore.BottomCellMove(documentNumberXElement, gridXElement);

                    var rightFrameNumber1XElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(frameNumberXElement, gridXElement), gridXElement);
                    var rightFrameNumber2XElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(documentNumberXElement, gridXElement), gridXElement);
                    var rightFrameNumber3XElement = AHPDFXMLReaderGridCore.RightCellMove(rightFrameNumber1XElement, gridXElement);
                    var rightFrameNumber4XElement = AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(rightFrameNumber2XElement, gridXElement, 3);

                    var frameNumber = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(frameNumberXElement));
                    var frameNumber1 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(rightFrameNumber1XElement));
                    var frameNumber2 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(rightFrameNumber2XElement));
                    var frameNumber3 = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(rightFrameNumber3XElement));
                    // Only this last value uses ReplacePrivizoFormatString instead of the Ex
                    // variant, as the row title does below.
                    var frameNumber4 = PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderGridCore.GetRowOrCellRun(rightFrameNumber4XElement));

                    // frameNumber2 is passed before frameNumber1, so the constructor's parameter
                    // order decides which entity field each value lands in.
                    treeDocumentEntities.Add(new LorrimexKendoTreeDocumentEntity(
                        gridXElementPage, unprocessedTotalLineNumber, pageLineNumber, level,  //NOTE live8は他ページにまたがるツリーが存在しないため
                        PrivizoFormating.ReplacePrivizoFormatString(headerString), frameNumber,
                        frameNumber2, frameNumber1, frameNumber3, frameNumber4));
                }
                totalLineNumberOffset += pageLineNumberTemp;
            }

            // Sorting by the running number puts rows from different tables and pages into
            // document order.
            return treeDocumentEntities.OrderBy(x => x.TotalLineNumber).ToArray();
        }
    }
}
