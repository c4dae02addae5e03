/*
 * Turns summary-tree pages into row entities. It drops pages whose check rectangle holds 合 and
 * gathers the first-column body cells of the remaining pages to build one LevelInformation. It
 * then walks the pages again, filtering each page's first column the same way. For each row it
 * reads the number and level code from the cell's text groups, then five more values by stepping
 * right one cell at a time. Scattered-site documents lose their first row and every row ending in
 * 計, and other documents may get a page-group index from the text left of a dash in the same
 * rectangle.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader
{
    /// <summary>
    /// AH PDF XML 読込み クラス
    /// </summary>
    class LorrimexKendoKigyotyoTreeDocumentReader
    {
        internal LorrimexKendoKigyotyoTreeDocumentReader(
            bool isTenzai,
            IEnumerable<(XElement pageXElement, int Index)> treeDocumentXElements,
            LorrimexKendoKigyotyoReaderConf conf)
        {
            if (treeDocumentXElements == null ||
                !treeDocumentXElements.Any() ||
                conf == null)
            {
                // Null or empty input, or a missing configuration, leaves TreeDocuments null.
                return;
            }

            var treeDocumens = new List<LorrimexKendoKigyotyoTreeDocumentEntity>();
            // Keeps only pages whose rectangle (370,530)–(440,555) does not contain 合. The query
            // is lazy, so each later use runs it again.
            var ignoreTreeWrodPageXElements = treeDocumentXElements.Select(x => x.Item1)
                .Where(x => !AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(
                    x,
                    l: conf.IgnoreTreePageWord_l,
                    t: conf.IgnoreTreePageWord_t,
                    r: conf.IgnoreTreePageWord_r,
                    b: conf.IgnoreTreePageWord_b).Contains(conf.IgnoreTreePageWord));

            // A cell qualifies when its l equals its table's l and its height b − t is under 90 (a
            // cell from 100 to 130 is 30 high and passes). It must also be empty or have
            // normalized text without 名称, which drops the header cell.
            var ignoreTreeWrodPageCellTitleXElements = ignoreTreeWrodPageXElements
                .Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"))
                .SelectMany(x => x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value))
                .Where(x =>
                    double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) -
                    double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) < conf.TitleSignSpace
                    && (
                    string.IsNullOrEmpty(x.Value) ||
                    (string.IsNullOrEmpty(x.Value)) ||
                    ((!string.IsNullOrEmpty(x.Value)) && (!string.IsNullOrEmpty(x.Value)) && !PrivizoFormating.ReplacePrivizoFormatStringEx(x.Value).Contains(conf.ColumnTitleSignRun))))
                .ToList();

            // For scattered sites, drops the first collected cell, which is the first row of the
            // first kept page, then every cell whose normalized text ends in 計. The per-page loop
            // below removes the same cells, so both sets match.
            if (isTenzai)
            {
                if (ignoreTreeWrodPageCellTitleXElements.Count > 0)
                {
                    ignoreTreeWrodPageCellTitleXElements.RemoveAt(0);
                }
                var removeRows = ignoreTreeWrodPageCellTitleXElements
                    .Where(
                        x => !string.IsNullOrEmpty(x.Value) &&
                        (!string.IsNullOrEmpty(x.Value)) &&
                        (PrivizoFormating.ReplacePrivizoFormatStringEx(x.Value).Last() == conf.IgnoreRowWord)).ToArray();

                foreach (var removeRow in removeRows)
                {
                    ignoreTreeWrodPageCellTitleXElements.Remove(removeRow);
                }
            }

            var levelInformation = new LevelInformation(ignoreTreeWrodPageCellTitleXElements, 0.01);
            var treeDocPageCount = 0;
            var treeRowIndex = 0; // 数値　一行ごとのインデックス番号

            var prevPage = string.Empty;
            // pageIndex stays −1 for every row unless isGassanPage is set. isGassanPage is set
            // only for non-scattered documents whose pages give more than one distinct kind.
            var pageIndex = -1;

            // タイトルページ以外への対応 なおかつ-で記述しているページを対象にする
            var isGassanPage = isTenzai ? false : IsGassanPageXElements(ignoreTreeWrodPageXElements, conf);
            
            foreach (var pageXelement in ignoreTreeWrodPageXElements)
            {

                var page = GetPageKind(pageXelement, conf);

                // Kinds "", "A", "A", "B" give −1, 0, 0, 1: the first non-empty kind starts the
                // index at 0, and each later change of kind, including back to empty, adds one.
                if (isGassanPage)
                {
                    if (pageIndex == -1 && !string.IsNullOrEmpty(page))
                    {
                        pageIndex = 0;
                    }
                    else if (pageIndex != -1 && prevPage != page)
                    {
                        pageIndex++;
                    }
                }

                prevPage = page;

                var gridXElement = pageXelement.Descendants(
                    AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).First();

                treeDocPageCount++;

                var pageNo = AHPDFXMLReaderCore.GetXElementPage(gridXElement);

                var rowCellXElements = gridXElement.Descendants(
                    AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(x =>
                        x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) - double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) < conf.TitleSignSpace
                        && (
                        string.IsNullOrEmpty(x.Value) ||
                        (string.IsNullOrEmpty(x.Value)) ||
                        ((!string.IsNullOrEmpty(x.Value)) && (!string.IsNullOrEmpty(x.Value)) && !PrivizoFormating.ReplacePrivizoFormatStringEx(x.Value).Contains(conf.ColumnTitleSignRun))))
                    .ToList();

                if (isTenzai)
                {
                    if (treeDocPageCount == 1 && rowCellXElements.Count > 0)
                    {
                        // Only the first kept page loses its first row, matching the RemoveAt(0)
                        // done on the whole-document list.
                        rowCellXElements.RemoveAt(0);
                    }

                    var ignoreRows = rowCellXElements
                        .Where(
                            x => !string.IsNullOrEmpty(x.Value) &&
                            (!string.IsNullOrEmpty(x.Value)) &&
                            (PrivizoFormating.ReplacePrivizoFormatStringEx(x.Value).Last() == conf.IgnoreRowWord)).ToArray();
                    foreach (var ignoreRow in ignoreRows)
                    {
                        rowCellXElements.Remove(ignoreRow);
                    }
                }

                // rowIndex restarts on each page while treeRowIndex runs across the document, and
                // both count kept rows from 1. Pages of 3 and 2 rows give rowIndex 1–3 then 1–2,
                // and treeRowIndex 1–5.
                var rowIndex = 0;
                foreach (var rowCellXElement in rowCellXElements)
                {
                    rowIndex++;
                    treeRowIndex++;
                    var rowCellLevelIndex = rowIndex;
                    var rowCellTopPosition = levelInformation.GetLevel(rowCellXElement);

                    var cellGroup = rowCellXElement.GetCellXElement_AreaTGroup().ToArray();

                    var no = string.Empty;
                    var levelId = string.Empty;
                    string designName, totalType, totalValue, unit;
                    IEnumerable<string> memo;

                    // 名称、NO、場所（11 snt）
                    for (var cellIndex = 0; cellIndex < cellGroup.Count(); cellIndex++)
                    {
                        // The first text group becomes no and the rest are joined into levelId, so
                        // groups "1", "A", "B" give no "1" and levelId "AB". These use
                        // ReplacePrivizoFormatString, while the other columns use the Ex variant.
                        var row = cellGroup[cellIndex];
                        if (cellIndex == 0)
                        {
                            no = PrivizoFormating.ReplacePrivizoFormatString(string.Join(string.Empty, row.Select(x => x.Value)));
                        }
                        else
                        {
                            levelId += PrivizoFormating.ReplacePrivizoFormatString(
                                string.Join(string.Empty, row.Select(x => x.Value)));
                        }
                    }

                    // 設計書名
                    var designNameCell = rowCellXElement.RightCellMove(gridXElement);
                    // Each column is reached by moving one cell right from the previous one, so
                    // the chain order is the table's column order: name, total type, then the
                    // value stored as unit, then the value stored as totalValue, then memo.
                    designName = PrivizoFormating.ReplacePrivizoFormatStringEx(designNameCell.GetRowOrCellRun());

                    // 計3 個
                    var totalTypeCell = designNameCell.RightCellMove(gridXElement);
                    totalType = PrivizoFormating.ReplacePrivizoFormatStringEx(totalTypeCell.GetRowOrCellRun());

                    // 金額
                    var moneyTotalCell = totalTypeCell.RightCellMove(gridXElement);
                    unit = PrivizoFormating.ReplacePrivizoFormatStringEx(moneyTotalCell.GetRowOrCellRun());

                    // 備考_1
                    var taxCell = moneyTotalCell.RightCellMove(gridXElement);
                    totalValue = PrivizoFormating.ReplacePrivizoFormatStringEx(taxCell.GetRowOrCellRun());

                    // 備考_2
                    var memoCell = taxCell.RightCellMove(gridXElement);
                    // Select is deferred, so memo is a query over the memo cell's groups that runs
                    // each time it is enumerated, not a stored list.
                    memo = memoCell.GetCellXElement_AreaTGroup()
                        .Select(x => PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, x.Select(y => y.Value))));

                    // Arguments are positional, with totalType before designName and unit before
                    // totalValue, so their order must follow the entity constructor's parameters.
                    treeDocumens.Add(new LorrimexKendoKigyotyoTreeDocumentEntity(
                        pageNo,
                        treeRowIndex,
                        rowCellLevelIndex,
                        rowCellTopPosition,
                        no,
                        levelId,
                        totalType,
                        designName,
                        unit,
                        totalValue,
                        memo,
                        pageIndex));
                }
            }
            this.TreeDocuments = treeDocumens;
        }

        private bool IsGassanPageXElements(
            IEnumerable<XElement> pageXElements,
            LorrimexKendoKigyotyoReaderConf conf)
        {
            // Pages without a dash give the empty kind, so one dashed kind mixed with undashed
            // pages also counts as more than one.
            return pageXElements.Select(x => GetPageKind(x, conf))
                .GroupBy(x => x).Count() > 1;
        }

        private string GetPageKind(
            XElement pageXElement,
            LorrimexKendoKigyotyoReaderConf conf)
        {
            var page = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(
               pageXElement,
               l: conf.IgnoreTreePageWord_l,
               t: conf.IgnoreTreePageWord_t,
               r: conf.IgnoreTreePageWord_r,
               b: conf.IgnoreTreePageWord_b);

            var returnWord = string.Empty;
            // The greedy pattern takes everything before the last ASCII hyphen, full-width
            // hyphen-minus or horizontal bar. "A-1" gives "A", "A-1-2" gives "A-1", and text
            // without one gives an empty kind.
            if (!string.IsNullOrEmpty(page) && Regex.IsMatch(page,"(.*)(?=[-－―])"))
            {
                returnWord = Regex.Match(page, "(.*)(?=[-－―])").Value;
            }
            return returnWord;
        }

        internal IEnumerable<LorrimexKendoKigyotyoTreeDocumentEntity> TreeDocuments { get; }
    }
}
