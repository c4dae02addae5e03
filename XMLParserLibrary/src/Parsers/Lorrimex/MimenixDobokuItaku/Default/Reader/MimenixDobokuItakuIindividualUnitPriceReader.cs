/*
 * Builds unit-price entries from every table found across all given pages at once. In each table,
 * the header row is the set of cells whose top equals the table's top, and each data row starts at
 * a cell in the table's left column below that header. For every data row, the header cells are
 * walked left to right while a cursor moves one cell right per header. Each value is assigned by
 * matching the header text against titles in conf. Page and position numbers are attached, and all
 * entries are returned as one array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Interfaces;
using Privizo.Common.Format;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader
{
    /// <summary>
    /// 個別単価データリーダ
    /// </summary>
    internal class MimenixDobokuItakuIindividualUnitPriceReader
    {
        /// <summary>
        /// 個別単価明細表 モデルの生成
        /// </summary>
        public MimenixDobokuIndividualUnitPriceGridDocumentEntity[] GetIndividualUnitPriceGridDocuments(
            IEnumerable<XElement> individualUnitPriceGridPageXElements,
            IMimenixDobokuItakuReaderConf conf)
        {
            //存在しなかったら処理終了
            if (individualUnitPriceGridPageXElements == null || individualUnitPriceGridPageXElements.Count() < 1)
                return null;

            // A single list collects rows from all tables and pages.
            var list = new List<MimenixDobokuIndividualUnitPriceGridDocumentEntity>();


            // Descendants is applied to the whole page sequence, so tables from every page are
            // enumerated together in document order.
            var GridTablesXElements = individualUnitPriceGridPageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));

            foreach (XElement gridXElement in GridTablesXElements)
            {
                //※　罫線抽出によるグリッドとセルのマッピングでは処理しない。
                //１行目グリッド行内セル取得
                var firstLineCells = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

                //２行目以降グリッド行内セル取得
                var firstLineColumn = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                             && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value != gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

                // The line counter restarts for each table.
                int iLineNo = 0;
                //ページ数（内部インデックスを取得）
                int pageOrder = AHPDFXMLReaderCore.GetXElementPage(gridXElement);


                // Each first-column cell below the header starts one data row; rows are taken in
                // document order of these cells.
                foreach (XElement row in firstLineColumn)
                {
                    string sCode = string.Empty
                   , sName = string.Empty
                   , sSubName = string.Empty
                   , sUnit = string.Empty
                   , sYear = string.Empty
                   , sMonth = string.Empty
                   , sUnitPrice = string.Empty;
                    var sRemarks = Enumerable.Empty<string>();

                    iLineNo += 1;
                    int DocumentOrder = list.Count + 1;
                    // BaseOrder is the 1-based row position within this table alone.
                    int BaseOrder = iLineNo;

                    //セルフォーカス
                    var firstLineRow = row;
                    //見出しセルごとに対応する列の値を取得
                    foreach (XElement titleCell in firstLineCells)
                    {
                        // Header cell text is normalized once, and each configured title is
                        // normalized the same way before comparison.
                        string ValStringEx = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(titleCell));

                        // An empty header cell assigns nothing, but the cursor still advances
                        // below so later columns stay aligned.
                        if (!string.IsNullOrEmpty(ValStringEx))
                        {
                            // Titles are tested in a fixed order and the first match wins. All
                            // titles need an exact match except the name, which only needs to be
                            // contained in the header text.
                            if (ValStringEx ==
                                PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceGridTitle_Code))
                                sCode = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(firstLineRow)) ?? string.Empty;
                            else if (ValStringEx.Contains(
                                PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceGridTitle_InnerName)))
                                sName = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(firstLineRow)) ?? string.Empty;
                            else if (ValStringEx ==
                                PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceGridTitle_Unit))
                                sUnit = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(firstLineRow)) ?? string.Empty;
                            else if (ValStringEx ==
                                PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceGridTitle_Year))
                                sYear = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(firstLineRow)) ?? string.Empty;
                            else if (ValStringEx ==
                                PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceGridTitle_Month))
                                sMonth = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(firstLineRow)) ?? string.Empty;
                            else if (ValStringEx ==
                                PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceGridTitle_UnitPrice))
                                sUnitPrice = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(firstLineRow)) ?? string.Empty;
                            else if (ValStringEx ==
                                PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceGridTitle_Remarks))
                                sRemarks = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(firstLineRow, 1);
                        }
                        // The cursor moves right once per header cell, so the header cells must be
                        // enumerated in the same left-to-right order as the cells of the row.
                        firstLineRow = AHPDFXMLReaderGridCore.RightCellMove(firstLineRow, gridXElement);
                    }
                    // The sub-name slot is given string.Empty directly; the entity also receives
                    // the page index and both order values.
                    list.Add(new MimenixDobokuIndividualUnitPriceGridDocumentEntity(pageOrder, DocumentOrder, BaseOrder
                      , sCode, sName, string.Empty, sUnit, sYear, sMonth, sUnitPrice, sRemarks));

                }
            }

            // When no tables are found the result is an empty array, not null.
            return list.ToArray();
        }
    }
}
