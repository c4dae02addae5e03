/*
 * Turns the main breakdown tables on the tree pages into one entity per row. It first finds which
 * pages carry the site-grouping or merger-grouping phrase in their header band. It then derives
 * row levels from the leading cells of every table together. For each table it walks the leading
 * cells top to bottom, stepping right, and once down, across neighbouring cells to collect price
 * code, internal code, name, unit and quantity. Each row is tagged with its page, a running row
 * number and the two grouping flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using Privizo.Common.Format;
using XMLParserLibrary.Parsers.Common;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader
{
    class MimenixDobokuTreeDocumentReader
    {

        /// <summary>
        /// 本工事内訳書
        /// </summary>
        internal MimenixDobokuTreeDocumentEntity[] GetTreeDocuments(
                IEnumerable<XElement> treePageXElements,
                MimenixDobokuReaderConf conf)
        {
            // Returns null, not an empty array, when no pages are given, so callers must handle
            // null.
            if (treePageXElements == null || treePageXElements.Count() < 1) return null;
            var treeDocumentList = new List<MimenixDobokuTreeDocumentEntity>();

            // Lazy query, re-run for each grouping search below. Coordinates are floored before
            // comparing. With a top bound of 49, a line at t=48.6 floors to 48 and is dropped,
            // while t=49.9 floors to 49 and is kept.
            var linesEx = treePageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("line"))
                .Where(m => (Math.Floor(double.Parse(m.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)) >= conf.TreePageSignLine_t
                        && Math.Floor(double.Parse(m.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value)) <= conf.TreePageSignLine_b));
            // The runs of each line are grouped by their parent element and joined into one
            // string. Both that string and each phrase pass through ReplacePrivizoFormatStringEx
            // before the Contains test. Matching lines are then reduced to the set of pages they
            // lie on.
            var sekoukasyobetuPages = AHPDFXMLReaderCore.IEnumerableXElementPages(
                linesEx.Where(n => n.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).GroupBy(x => x.Parent)
                    .Select(g => PrivizoFormating.ReplacePrivizoFormatStringEx(string.Concat(g.Select(o => o.Value))))
                    .Any(x => conf.SekoukasyobetuSignRuns.Any(y => x.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(y))))));

            // Same test with GappeiSignRuns. A page can be in both sets, and then both flags are
            // true on its rows.
            var gappeikubetuPages = AHPDFXMLReaderCore.IEnumerableXElementPages(
                    linesEx.Where(n => n.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).GroupBy(x => x.Parent)
                        .Select(g => PrivizoFormating.ReplacePrivizoFormatStringEx(string.Concat(g.Select(o => o.Value))))
                        .Any(x => conf.GappeiSignRuns.Any(y => x.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(y))))));

            var gridXElements = treePageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));
            // A level cell has an l attribute string equal to its table's l, and bound-first equal
            // to "true". Cells without bound-first yield null and are skipped. The comparison is
            // on raw strings, so "46" and "46.0" do not match.
            var levelCells = gridXElements
                .SelectMany(x => x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                                && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true"));
            // The level cells of all tables feed one LevelInformation, so levels are derived
            // across every page together rather than per table.
            LevelInformation levelInformation = new LevelInformation(levelCells, 0.5);
            int rowNumberBase = 0;

            foreach (var gridXElement in gridXElements)
            {
                var gridCellXElements = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                        .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value // レベルセルであるか
                                                    && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" // グリッド領域の開始位置か
                                        );
                int xelementPage = gridXElement.GetXElementPage();
                // Page membership alone sets both flags, so every row of a table shares them.
                bool isSekouNumberPage = sekoukasyobetuPages.Any(n => n == xelementPage);
                bool isGappeiNumberPage = gappeikubetuPages.Any(n => n == xelementPage);
                int rowCount = 0;
                foreach (var gridCellXElement in gridCellXElements)
                {
                    // グリッドのサーチ実装-------------
                    var searchCellXElement = gridCellXElement.VerticalCombiningCell(gridXElement);
                    rowCount++;
                    // The row number is the count of rows in all earlier tables plus the row
                    // position, so it runs on across tables and pages without repeats.
                    var rowNumber = rowNumberBase + rowCount;
                    // depth is the 1-based position within this table and restarts at 1 for each
                    // table.
                    var depth = rowCount;
                    var prefix = string.Concat(searchCellXElement.GetRowOrCellLeadingWhitespaceExceptXElements().Select(n => n.Value));
                    var level = levelInformation.GetLevel(gridCellXElement);
                    var level_formatRemove = PrivizoFormating.ReplacePrivizoFormatString(prefix);
                    // 単価コード
                    var searchCellXElement1 = searchCellXElement.RightCellMove(gridXElement).VerticalCombiningCell(gridXElement);
                    var priceCode = PrivizoFormating.ReplacePrivizoFormatStringEx(searchCellXElement1.GetRowOrCellRun());
                    // 内部コード
                    var searchCellXElement2 = searchCellXElement1.RightCellMove(gridXElement).BottomCellMove(gridXElement);
                    var innerCode = PrivizoFormating.ReplacePrivizoFormatStringEx(searchCellXElement2.GetRowOrCellRun());
                    // 名称
                    var searchCellXElement3 = searchCellXElement2.RightCellMove(gridXElement).VerticalCombiningCell(gridXElement);
                    var innerName = PrivizoFormating.ReplacePrivizoFormatStringEx(searchCellXElement3.GetRowOrCellRun());
                    // 単位
                    var unit = PrivizoFormating.ReplacePrivizoFormatStringEx(searchCellXElement3.RightCellMove(gridXElement).GetRowOrCellRun());
                    // 数量
                    var quantity = PrivizoFormating.ReplacePrivizoFormatString(searchCellXElement1.ManyTimesRightCellMove(gridXElement, 4).GetRowOrCellRun());

                    treeDocumentList.Add(new MimenixDobokuTreeDocumentEntity(
                        isSekouNumberPage,
                        isGappeiNumberPage,
                        xelementPage,
                        rowNumber,
                        depth,
                        level,
                        level_formatRemove,
                        priceCode,
                        innerCode,
                        innerName,
                        unit,
                        quantity));
                }
                rowNumberBase += rowCount;
            }
            // Rows come out in table order, then row order. Pages with no tables give an empty
            // array rather than null.
            return treeDocumentList.ToArray();
        }
    }
}
