/*
 * Turns the pages of a cost-breakdown tree into a flat array of row entities, one for each cell
 * that starts a row in a table's first column. All tables on the given pages are first scanned
 * together to collect every first-column cell, so LevelInformation judges indent levels against
 * the whole document. The code then walks each table row by row. For each row it moves through the
 * grid from the first cell to the name, quantity, unit, unit price and amount cells using the
 * grid-core moves. It stores the cleaned text with the page, serial numbers and level.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Interfaces;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader
{
    /// <summary>
    /// Inherits from MimenixDobokuTreeDocumentReader and adds only the Itaku-specific tree
    /// extraction below.
    /// </summary>
    internal class MimenixDobokuItakuTreeDocumentReader : MimenixDobokuTreeDocumentReader
    {
        internal MimenixDobokuTreeDocumentEntity[] GetTreeDocuments(IEnumerable<XElement> treePageXElements,
            IMimenixDobokuItakuReaderConf conf)
        {
            // Null or empty input gives null rather than an empty array, so callers must test for
            // null.
            if (treePageXElements == null || treePageXElements.Count() < 1)
                return null;
            var treeDocuments = new List<MimenixDobokuTreeDocumentEntity>();

            var gridXElements =
                treePageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));

            // Keeps cells whose l attribute equals their table's l and that carry
            // bound-first="true"; cells without bound-first fail the ?. test. The l attributes are
            // read with .Value and no null check, so every table and cell must have one.
            var allColumn = (from x in gridXElements
                    from n in x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    where
                        n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value ==
                        x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
                        n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true"
                    select n)
                .ToArray();

            // Built once from the cells of all tables, so one level scale holds across every page
            // rather than being worked out per table.
            var levelInformation = new LevelInformation(allColumn, 0.5);
            var serialNumberBase = 0;

            foreach (var gridXElement in gridXElements)
            {
                // Applies the same filter as allColumn, limited to this table; each matching cell
                // produces one row entity.
                var targetColumn = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(n =>
                        n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value ==
                        gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
                        n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true")
                    .ToArray();

                var treePage = AHPDFXMLReaderCore.GetXElementPage(gridXElement);

                // Restarts at 0 for each table, so serialNumberGrid counts rows from 1 within the
                // table. serialNumberAll adds the rows of all earlier tables, so it runs on across
                // tables and pages without repeats.
                var serialNumber = 0;
                foreach (var targetCell in targetColumn)
                {
                    //範囲の指定
                    var currentCell = XMLParserLibrary.Core.AHPDFXMLReaderGridCore.VerticalCombiningCell(targetCell, gridXElement);

                    //項番　リーディング空白なしcell最大値
                    serialNumber = serialNumber + 1;
                    var serialNumberAll = serialNumberBase + serialNumber;
                    var serialNumberGrid = serialNumber;


                    //種別
                    //リーディング空白部分のみの全ℓcell最大値のRunorCell値
                    //リーディング空白部のcell値を連結した項番行（連結行と使う）
                    var treeDocumentOriginalName = string.Concat(
                        XMLParserLibrary.Core.AHPDFXMLReaderGridCore.GetRowOrCellLeadingWhitespaceExceptXElements(currentCell)
                            .Select(n => n.Value));
                    //連結行にはリーディング時に半角スペースが入る。Sculdフォーマットにより以降は半角スペースは扱わない。
                    var expenseKindName = treeDocumentOriginalName.ReplacePrivizoFormatString();

                    //詳細レベル
                    var treeeDocumentLevel = levelInformation.GetLevel(targetCell);

                    //名称１
                    //リーディング空白部+矩形判定セル結合連結(Name1)cell最大値
                    //grid横方向右矩形移動+左矩形セル結合連結(Name1、修正)（有機セルの結合ではない）
                    var rightCell = XMLParserLibrary.Core.AHPDFXMLReaderGridCore.VerticalCombiningCell(XMLParserLibrary.Core.AHPDFXMLReaderGridCore.RightCellMove(currentCell, gridXElement), gridXElement);
                    // The name comes from the cell one step right of the first cell, after
                    // VerticalCombiningCell; every later column is found by moving on from this
                    // rightCell.
                    var innerName = XMLParserLibrary.Core.AHPDFXMLReaderGridCore.GetRowOrCellRun(rightCell).ReplacePrivizoFormatStringEx();

                    //数量
                    //grid上画面の右移動２回分連結右cellのRun属性値。今は直接入力になっているので取れない。直接数量入力（空白ならnull扱い）
                    var bottomCell = XMLParserLibrary.Core.AHPDFXMLReaderGridCore.BottomCellMove((XMLParserLibrary.Core.AHPDFXMLReaderGridCore.RightCellMove(rightCell, gridXElement)), gridXElement);
                    // Quantity is read from the cell below the one right of the name cell, not
                    // from the row's own line, and the unit cell is then found to the right of
                    // that lower cell.
                    var quantity = XMLParserLibrary.Core.AHPDFXMLReaderGridCore.GetRowOrCellRun(bottomCell).ReplacePrivizoFormatStringEx();


                    //単位
                    //grid上画面の右移動３回分の縦方向セル結合連結セルの値
                    var quantityCell = XMLParserLibrary.Core.AHPDFXMLReaderGridCore.VerticalCombiningCell(XMLParserLibrary.Core.AHPDFXMLReaderGridCore.RightCellMove(bottomCell, gridXElement), gridXElement);
                    var unit = XMLParserLibrary.Core.AHPDFXMLReaderGridCore.GetRowOrCellRun(quantityCell).ReplacePrivizoFormatStringEx();


                    //単価
                    //grid間４回移動右Cellの値
                    var unitPrice = (XMLParserLibrary.Core.AHPDFXMLReaderGridCore.GetRowOrCellRun(XMLParserLibrary.Core.AHPDFXMLReaderGridCore.RightCellMove(quantityCell, gridXElement)))
                        .ReplacePrivizoFormatStringEx();

                    //金額
                    //grid間4回移動右Cellの値(縦長の場合は全体を統合する必要無し)ReplacePrivizoFormatString
                    var price = XMLParserLibrary.Core.AHPDFXMLReaderGridCore.GetRowOrCellRun(
                            XMLParserLibrary.Core.AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(rightCell, gridXElement, 4))
                        .ReplacePrivizoFormatString();

                    // The amount is read four right moves from rightCell, a path that does not
                    // pass through the quantity or unit cells. It is cleaned with
                    // ReplacePrivizoFormatString, as the kind name is, while the other columns use
                    // the Ex variant. All values stay text and are not parsed as numbers here.
                    treeDocuments.Add(new MimenixDobokuTreeDocumentEntity(false, false, treePage, serialNumberAll,
                        serialNumberGrid, treeeDocumentLevel, expenseKindName, innerName, quantity, unit, unitPrice,
                        price));
                }
                serialNumberBase += serialNumber;
            }

            // Pages whose tables have no matching first-column cells give an empty array, unlike
            // the null returned for no pages at all.
            return treeDocuments.ToArray();
        }
    }
}
