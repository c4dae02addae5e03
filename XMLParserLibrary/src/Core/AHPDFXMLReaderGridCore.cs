/*
 * Navigates table grids in the layout XML, where each cell and row carries l, t, r and b edge
 * attributes, and pulls out cell text. Neighbours are found by matching one element's edge string
 * against another's. RightCellMove is the base step that GetTableRowCells and
 * RightCellMoveSkipBound build on. Spanned cells are marked with bound-first, bound and span-count
 * attributes; the combining methods follow them and append the spanned cells' p content to the
 * first cell. The IsExist checks start from GetTableLeftTopCell and compare cleaned text from a
 * table's first row or first column with the given strings.
 */
using Privizo.Common.Format;
using Privizo.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace XMLParserLibrary.Core
{
    /// <summary>
    /// Static helpers only; no state is kept between calls, and every lookup re-scans the given
    /// table with LINQ to XML.
    /// </summary>
    internal class AHPDFXMLReaderGridCore : AHPDFXMLReaderCore
    {
        /// <summary>
        /// Get One Grid Table Cell, next cell who not bound
        /// </summary>
        /// <param name="nowCell"></param>
        /// <param name="gridTable"></param>
        /// <returns></returns>
        public static XElement RightCellMoveSkipBound(XElement nowCell, XElement gridTable)
        {
            // Returns null when either input is missing, like the plain move methods it wraps.
            if (nowCell == null || gridTable == null) return null;
            // Only the first cell of a horizontal span with a count above one takes the walking
            // branch. If bound-first is "true" but bound-horizontal-num is absent or not an
            // integer, int.Parse throws.
            if (nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first")) != null && nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first")).Value == "true" &&
                int.Parse(nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) > 1)
            {

                int maxCount = int.Parse(nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value);
                var boundCell_r = nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value;
                XElement boundCell = null;
                // Walks count minus one times through the covered cells. Each step finds the bound
                // cell in the same t band whose l equals the current r. Example: count 3 with A (l
                // 0, r 50), B (l 50, r 100) and C (l 100, r 150) ends on C, so the result is the
                // cell with l 150.
                for (int i = 0; i < maxCount - 1; i++)
                {
                    // First throws InvalidOperationException when no bound cell continues the
                    // span.
                    var cell = gridTable.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).First(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == boundCell_r &&
                                (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound"))?.Value == "true" && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));
                    boundCell = cell;
                    boundCell_r = cell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value;
                }
                // Moving right from the last covered cell, not from the first, skips the whole
                // span.
                return RightCellMove(boundCell, gridTable);
            }
            else
            {
                return RightCellMove(nowCell, gridTable);
            }
        }

        /// <summary>
        /// Get One Grid Table Cell
        /// </summary>
        /// <param name="nowCell"></param>
        /// <param name="gridTable"></param>
        /// <returns></returns>
        public static XElement RightCellMove(XElement nowCell, XElement gridTable)
        {
            XElement targetElement = null;
            if (nowCell == null || gridTable == null)
            {
                return targetElement;
            }


            // The right neighbour has the same t and an l equal to this cell's r. Both are
            // compared as strings, so "100" and "100.0" do not match.
            targetElement = gridTable.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value &&
                n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l"))?.Value == nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value).FirstOrDefault();
            // Null when no cell touches the right edge, for example past the last column.
            return targetElement;
        }


        /// <summary>
        /// Get One Grid Table Cell
        /// </summary>
        /// <param name="nowCell"></param>
        /// <param name="gridTable"></param>
        /// <returns></returns>
        public static XElement LeftCellMove(XElement nowCell, XElement gridTable)
        {
            XElement targetElement = null;
            if (nowCell == null || gridTable == null)
            {
                return targetElement;
            }


            // Mirror of RightCellMove: same t band, and the candidate's r must equal this cell's l
            // as a string.
            targetElement = gridTable.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value &&
                n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r"))?.Value == nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value).FirstOrDefault();
            return targetElement;
        }

        /// <summary>
        /// Get One Grid Table Cell
        /// </summary>
        /// <param name="nowCell"></param>
        /// <param name="gridTable"></param>
        /// <returns></returns>
        public static XElement BottomCellMove(XElement nowCell, XElement gridTable)
        {
            XElement targetElement = null;
            if (nowCell == null || gridTable == null)
            {
                return targetElement;
            }

            // nowCell must sit inside a row element. Otherwise nowRow is null and the lookup below
            // throws.
            var nowRow = nowCell.Ancestors(AHPDFXMLReaderCore.AHPDFXMLNamespace("row")).FirstOrDefault();

            // The next row is the one whose top edge string equals the current row's bottom edge
            // string.
            var nextRow = gridTable.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("row")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == nowRow.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value).FirstOrDefault();

            if (nextRow != null)
            {
                // Within that row the cell must start at this cell's bottom and share its left
                // edge, so the move stays in the same column.
                targetElement = nextRow.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value &&
                n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l"))?.Value == nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value).FirstOrDefault();
            }
            return targetElement;
        }

        /// <summary>
        /// Get Line XElement who not leading whitespace
        /// </summary>
        /// <param name="rowOrCell"></param>
        /// <returns></returns>
        public static IEnumerable<XElement> GetRowOrCellLeadingWhitespaceExceptXElements(XElement rowOrCell)
        {
            // No runs at all gives an empty sequence rather than null.
            if (rowOrCell == null || !rowOrCell.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Any())
            {
                return Enumerable.Empty<XElement>();
            }

            bool isRunnning = false;
            // Runs are put in reading order by LineSort before the blank prefix is dropped.
            var items = AHPDFXMLReaderCore.LineSort(rowOrCell.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")));
            List<XElement> cloneElements = new List<XElement>();
            // Once the first non-whitespace run is seen, every later run is kept, including blank
            // ones. Example: " ", "", "A", " ", "B" gives "A", " ", "B".
            foreach (var item in items)
            {
                if (!isRunnning && !string.IsNullOrWhiteSpace(item.Value))
                {
                    isRunnning = true;
                }

                if (isRunnning)
                {
                    //copy
                    cloneElements.Add(item);
                }
            }
            return cloneElements;
        }

        /// <summary>
        /// Get Per Line Concat string
        /// </summary>
        /// <param name="rowOrCell"></param>
        /// <returns></returns>
        public static string GetRowOrCellRun(XElement rowOrCell)
        {
            string targetText = string.Empty;
            // Missing input or no runs gives an empty string.
            if (rowOrCell == null || !rowOrCell.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Any())
            {
                return targetText;
            }

            StringBuilder sb = new StringBuilder();
            // Runs are grouped by their parent element and taken in document order, without
            // LineSort. Each group's text is concatenated.
            var lineheadRuns = rowOrCell.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).GroupBy(n => n.Parent).Select(g => string.Concat(g.Select(n => n.Value)));
            foreach (var lin in lineheadRuns)
            {
                // Lines are appended with no separator, so "Total" and "100" become "Total100".
                // GetOriginalTextFromCell inserts newlines instead.
                sb.Append(lin);
            }
            return targetText = sb.ToString();
        }

        /// <summary>
        /// Get Y axis Area that group cell
        /// </summary>
        /// <param name="nowCell"></param>
        /// <returns></returns>
        public static IEnumerable<IEnumerable<XElement>> GetCellXElement_AreaTGroup(XElement nowCell)
        {
            // A cell whose runs are all empty or whitespace gives an empty sequence before
            // TGrouping is reached.
            if (nowCell == null || !nowCell.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(n => !string.IsNullOrEmpty(n.Value) && !string.IsNullOrWhiteSpace(n.Value)).Any())
            {
                return Enumerable.Empty<IEnumerable<XElement>>();
            }

            // DescendantsAndSelf also lets nowCell be a single run element.
            var lastRunXElements = nowCell.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(n => !string.IsNullOrEmpty(n.Value) && !string.IsNullOrWhiteSpace(n.Value));
            // The value passed to TGrouping as min comes from the first non-blank run in document
            // order only.
            var firstRunTerget = lastRunXElements.First(); int min = AHPDFXMLReaderCore.GetNewLineStandardVerticalSize(firstRunTerget);

            List<IEnumerable<XElement>> splitTargetElements = new List<IEnumerable<XElement>>();
            // TGrouping fills splitTargetElements through the ref parameter. This method returns
            // that list as is.
            TGrouping(ref splitTargetElements, lastRunXElements, min);

            return splitTargetElements;
        }

        /// <summary>
        /// Get Area Split Counts Cell XElements
        /// </summary>
        /// <param name="nowCell"></param>
        /// <returns></returns>
        public static IEnumerable<IEnumerable<XElement>> GetCellXElement_AreaSplit(XElement nowCell, int number = 1)
        {
            //TGroup
            return AHPDFXMLReaderCore.SideGrouping(GetCellXElement_AreaTGroup(nowCell), number);
        }

        /// <summary>
        /// Get Area Split Counts Cell  String Value
        /// </summary>
        /// <param name="nowCell"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetCellRun_AreaSplit(XElement nowCell, int number = 1)
        {
            List<string> cellValue = new List<string>();
            // Same blank check as GetCellXElement_AreaTGroup, so blank cells give an empty list
            // here too.
            if (nowCell == null || !nowCell.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(n => !string.IsNullOrEmpty(n.Value) && !string.IsNullOrWhiteSpace(n.Value)).Any())
            {
                return cellValue;
            }
            StringBuilder stringBuilder = new StringBuilder();
            var tempXElementGroup = GetCellXElement_AreaSplit(nowCell, number);
            foreach (var lin in tempXElementGroup)
            {
                // The builder is reused, so it is cleared for each group to keep one group's text
                // out of the next.
                stringBuilder.Clear();
                foreach (var item in lin)
                {
                    stringBuilder.Append(item.Value);
                }
                // Each group becomes one string after ReplacePrivizoFormatString, so the list has
                // one entry per group, in group order.
                var formatString = PrivizoFormating.ReplacePrivizoFormatString(stringBuilder.ToString());
                cellValue.Add(formatString);
            }
            return cellValue;
        }

        /// <summary>
        /// Get Bounded Combining Cell 
        /// </summary>
        /// <param name="nowCell"></param>
        /// <returns></returns>
        public static XElement HorizontalCombiningCell(XElement nowCell, XElement gridTable)
        {
            // Returns nowCell unchanged when it is not the first cell of a span with a count above
            // one.
            if (nowCell == null || gridTable == null) return null;
            if (nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first")) != null && nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first")).Value == "true" &&
                int.Parse(nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) > 1)
            {

                // Uses the same span walk as RightCellMoveSkipBound: count minus one covered
                // cells, each found by l equal to the previous r in the same t band. First throws
                // when a link is missing.
                int maxCount = int.Parse(nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value);
                var boundCell_r = nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value;
                for (int i = 0; i < maxCount - 1; i++)
                {
                    var cell = gridTable.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).First(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == boundCell_r &&
                                (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound"))?.Value == "true" && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));

                    var ps = cell.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("p"));
                    // XContainer.Add clones elements that already have a parent. The covered cells
                    // keep their p elements, and copies are appended to nowCell.
                    nowCell.Add(ps);

                    boundCell_r = cell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value;
                }
            }
            // The result is nowCell itself, now changed in its document. Calling this twice on one
            // cell appends the copies twice.
            return nowCell;
        }

        /// <summary>
        /// Get Bounded Combining Cell 
        /// </summary>
        /// <param name="nowCell"></param>
        /// <returns></returns>
        public static XElement VerticalCombiningCell(XElement nowCell, XElement gridTable)
        {
            if (nowCell == null || gridTable == null) return null;
            // The span test uses bound-vertical-num. Parsing throws if bound-first is "true" and
            // that attribute is missing.
            if (nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first")) != null && nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first")).Value == "true" &&
                int.Parse(nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) > 1)
            {

                int maxCount = int.Parse(nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value);
                var boundCell_b = nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value;
                for (int i = 0; i < maxCount - 1; i++)
                {
                    // The next row is the one whose t equals the current bottom edge and that is
                    // not itself marked bound-first.
                    var nextRow = gridTable.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("row")).
                        Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == boundCell_b &&
                        (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first")) == null || n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value != "true")).
                        FirstOrDefault();

                    // In that row, cells whose l string equals nowCell's l supply their p
                    // descendants. If no such row exists, nextRow is null and this line throws.
                    var cell = nextRow.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).
                        Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value).
                        Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("p"));
                    nowCell.Add(cell);

                    // The walk moves down by the row's bottom edge, not the cell's. Example: count
                    // 3 with rows 0–20, 20–40 and 40–60 takes the cells from the rows at t 20 and
                    // t 40.
                    boundCell_b = nextRow.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value;
                }
            }
            return nowCell;
        }

        /// <summary>
        /// exist table title area 
        /// </summary>
        /// <param name="pageXElement"></param>
        /// <param name="confRun"></param>
        /// <returns></returns>
        public static bool IsExistTableTitle(XElement pageXElement, string confRun)
        {
            // A page without table elements, or a null search text, gives false.
            if (pageXElement == null || confRun == null || !pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Any())
            {
                return false;
            }

            return pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Where(x =>
            {
                // Only the first row of each table is read. Its line elements are grouped by
                // parent, so each group stands for one container's text.
                var titleRowRunGroup = x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("row")).FirstOrDefault().Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("line")).GroupBy(m => m.Parent);

                var titleRowCellsRun = titleRowRunGroup.Select(g => PrivizoFormating.ReplacePrivizoFormatStringEx(string.Concat(g.Select(o => o.Value))));

                // The match is a substring test on the cleaned text, so "Price" also matches "Unit
                // Price".
                return titleRowCellsRun.Any(n => n.Contains(confRun));
            }).Any();
        }

        /// <summary>
        /// exist table title area 
        /// </summary>
        /// <param name="pageXElement"></param>
        /// <param name="confRuns"></param>
        /// <returns></returns>
        public static bool IsExistTableColumns(XElement pageXElement, string[] confRuns)
        {
            // Positional prefix match: y[i] must be a substring of cell i. Example: cells "No.",
            // "Name", "Price" match {"No", "Name"} but not {"Name"}, and more search strings than
            // cells means no match.
            bool IsMatch(string[] titleRowCellsRun, string[] y)
            {
                if (y.Count() > titleRowCellsRun.Count())
                {
                    return false;
                }
                for (var i = 0; i < y.Count(); i++)
                {
                    if (!titleRowCellsRun[i].Contains(y[i]))
                    {
                        return false;
                    }
                }
                return true;
            }

            // DescendantsAndSelf lets pageXElement be a table element itself.
            if (pageXElement == null || confRuns == null || !pageXElement.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Any())
            {
                return false;
            }

            return pageXElement.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Where(x =>
            {
                // The cell texts come from GetRowRightCellsRun, started at the table's top-left
                // cell, so only the first row is compared.
                var titleRowCellsRun = AHPDFXMLReaderGridUtility.GetRowRightCellsRun(AHPDFXMLReaderGridCore.GetTableLeftTopCell(x), x);

                // The cells are cleaned with ReplacePrivizoFormatStringEx before matching, while
                // confRuns are used as given.
                return IsMatch(titleRowCellsRun.Select(n=> PrivizoFormating.ReplacePrivizoFormatStringEx(n) ).ToArray(), confRuns);
            }).Any();
        }

        /// <summary>
        /// exist table head area 
        /// </summary>
        /// <param name="pageXElement"></param>
        /// <param name="confRuns"></param>
        /// <returns></returns>
        public static bool IsExistTableLeftRows(XElement pageXElement, string[] confRuns)
        {
            // Unlike IsExistTableColumns, only descendants are searched, so a table element passed
            // directly gives false.
            if (pageXElement == null || confRuns == null || !pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Any())
            {
                return false;
            }

            // founds starts false and is set to true when any one table contains every search
            // string. An empty confRuns array gives true.
            bool founds = false;

            foreach (var tableElement in pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")))
            {
                bool tableFound = true;
                // The first-column texts are cleaned with ReplacePrivizoFormatStringEx. The Select
                // is lazy, so it is re-run for every search string.
                var yAArea = AHPDFXMLReaderGridUtility.GetColumnToBottomCells(GetTableLeftTopCell(tableElement), tableElement).Select(n => PrivizoFormating.ReplacePrivizoFormatStringEx(n));

                foreach (var confRun in confRuns)
                {
                    // Exact equality here, not the substring test used by the title and column
                    // checks.
                    if (!yAArea.Any(x => x.Equals(confRun)))
                    {
                        tableFound = false;
                        // The break only leaves the inner loop, so later tables are still scanned.
                        break;
                    }
                }
                if (tableFound) founds = true;
            }

            return founds;
        }


        /// <summary>
        /// Get Table Left and Top Cell
        /// </summary>
        /// <param name="tableXElement"></param>
        public static XElement GetTableLeftTopCell(XElement tableXElement)
        {
            // Takes the first table among the element and its descendants, so a page or a table
            // may be passed.
            if (tableXElement == null || !tableXElement.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Any())
            {
                return null;
            }

            var topRow = tableXElement.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).First().Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("row")).FirstOrDefault();
            if (topRow == null) return null;
            // The first cell in document order of the first row. Null when the row has no cells.
            return topRow.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).FirstOrDefault();
        }

        /// <summary>
        /// Get Table Row Order Cell Total Collections
        /// </summary>
        /// <param name="cellXElement"></param>
        /// <param name="tableXElement"></param>
        public static IEnumerable<XElement> GetTableRowCells(XElement cellXElement, XElement tableXElement, int? limitCellCount = null)
        {
            if (tableXElement == null || !tableXElement.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Any())
            {
                return Enumerable.Empty<XElement>();
            }

            // Despite its name, this holds the table element. It is also passed as the grid to
            // RightCellMove.
            var defineTableColumnCount = tableXElement.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).First();
            // table-column-count must be present and an integer, or int.Parse throws.
            int defineColumnCount = int.Parse(defineTableColumnCount.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("table-column-count")).Value);

            // The limit applies only when it is positive and below the column count. Example: 5
            // columns with limit 3 gives 3 cells; limit 0, null or 7 gives 5.
            var limitCount = limitCellCount == null || limitCellCount <= 0 || defineColumnCount - limitCellCount <= 0 ? defineColumnCount : (int)(limitCellCount);


            // The start cell is always the first entry, even when it is null.
            List<XElement> collect = new List<XElement>() { cellXElement };
            XElement targetLeftMove = RightCellMove(cellXElement, defineTableColumnCount);
            // Steps right limitCount minus one times. Once a move returns null, RightCellMove
            // keeps returning null, so a short row just gives fewer cells.
            for (int i = 0; i < limitCount - 1; i++)
            {
                if (targetLeftMove != null)
                {
                    collect.Add(targetLeftMove);
                }
                targetLeftMove = RightCellMove(targetLeftMove, defineTableColumnCount);
            }

            // Returned as a read-only wrapper over the list.
            return collect.AsReadOnly();
        }

        /// <summary>
        /// Get Cell Location Original Run
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="gridXElement"></param>
        /// <returns></returns>
        public static string GetOriginalTextFromCell(XElement cell, XElement gridXElement)
        {
            // Returns an empty string for a null cell, but all four edge attributes must parse as
            // doubles in the current culture.
            if (cell == null) return string.Empty;

            StringBuilder sb = new StringBuilder();
            double left = double.Parse(cell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value);
            double top = double.Parse(cell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
            double right = double.Parse(cell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value);
            double bottom = double.Parse(cell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);

            // Runs are looked up by absolute position in gridXElement, using the cell's box,
            // rather than by the cell's children.
            var elementd = AHPDFXMLReaderAbsoluteCore.GetAbsoluteCoordinates(gridXElement, AHPDFXMLReaderCore.AHPDFXMLNamespace("run"), left, top, right, bottom);

            if (elementd != null && elementd.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Any())
            {
                // Runs are put in reading order and grouped by parent line. Empty runs become a
                // single space so gaps between words survive.
                var lineheadRuns = LineSort(elementd.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))).GroupBy(n => n.Parent).Select(g => string.Concat(g.Select(n => string.IsNullOrEmpty(n.Value) ? " " : n.Value)));
                foreach (var lin in lineheadRuns)
                {
                    // Lines are joined with Environment.NewLine, with no leading break. Example:
                    // "Total" and "100" become "Total", a newline, then "100".
                    var catString = sb.Length == 0 ? lin : Environment.NewLine + lin;
                    sb.Append(catString);
                }
            }
            // The joined text is passed through ReplacePrivizoFormatString, including an empty
            // result when no runs fall inside the box.
            return PrivizoFormating.ReplacePrivizoFormatString(sb.ToString());
        }

        /// <summary>
        /// Get Next Row First Cell
        /// </summary>
        /// <param name="nowCell"></param>
        /// <param name="gridTable"></param>
        /// <returns></returns>
        public static XElement GetNextRowsLeftCell(XElement nowCell, XElement gridTable)
        {
            XElement targetElement = null;
            if (nowCell == null || gridTable == null)
            {
                return targetElement;
            }

            // As in BottomCellMove, nowCell must be inside a row, or the next lookup throws.
            var nowRow = nowCell.Ancestors(AHPDFXMLReaderCore.AHPDFXMLNamespace("row")).FirstOrDefault();

            // The following row is found by its t matching the current row's b string.
            var nextRow = gridTable.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("row")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == nowRow.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value).FirstOrDefault();

            if (nextRow != null)
            {
                // Only the top edge is matched, not l. The result is the first cell in document
                // order in that row that starts at this cell's bottom.
                targetElement = nextRow.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == nowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value).FirstOrDefault();
            }
            return targetElement;
        }


    }
}
